/*
 * Spawns a rotator on a floor tile. RotatorMechanic.Initialize receives the boolean "C" attribute
 * and the "Id" string.
 */
using System.Xml.Linq;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryRotator : FactoryBase
    {
		#region Inspectorfields Objects
        [SerializeField]
        private GameObject _rotatorPrefab = null;
		#endregion
		#region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
		#endregion

        public RotatorMechanic CreateRotator(XElement xElement, float size, Transform parentFloor)
        {
            string id = XmlHelper.RetrieveString(xElement, false, "Id");
            // Passed to Initialize as its first argument. The Id follows second, the reverse of
            // the order they are read.
            bool dir = XmlHelper.RetrieveBoolean(xElement, false, "C");

            GameObject go = Instantiate(_rotatorPrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);
            RotatorMechanic rm = go.GetComponent<RotatorMechanic>();

            rm.Initialize(dir, id);
            return rm;
        }
    }
}
