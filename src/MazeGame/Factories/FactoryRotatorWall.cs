/*
 * Spawns a rotator wall over an existing wall piece and initialises its RotatorWallMechanic with
 * the "Id" attribute.
 */
using System.Xml.Linq;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryRotatorWall : FactoryBase
    {
		#region Inspectorfields Objects
        [SerializeField]
        private GameObject _rotatorWallPrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
		#endregion

        public RotatorWallMechanic CreateRotatorWall(XElement infoElement, float size, Transform parentWall)
        {
            string id = XmlHelper.RetrieveString(infoElement, false, "Id");

            GameObject go = Instantiate(_rotatorWallPrefab);
            go.transform.SetParent(_parent);
            // Copies the full position and the rotation of the wall, so the new piece lines up
            // with horizontal (-90 degree) and vertical wall pieces alike.
            go.transform.position = parentWall.transform.position;
            go.transform.rotation = parentWall.transform.rotation;
            go.transform.localScale = new Vector3(size, size);
            RotatorWallMechanic rwm = go.GetComponent<RotatorWallMechanic>();

            rwm.Initialize(id);
            return rwm;
        }
    }
}
