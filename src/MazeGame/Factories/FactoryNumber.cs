/*
 * Spawns a number marker on a floor tile and initialises its NumberMechanic with the integer from
 * the "N" attribute.
 */
using MazeGame.Core;
using UnityEngine;
using System.Xml.Linq;
using General.Xml;

namespace MazeGame.Factories
{
    public class FactoryNumber : FactoryBase
    {
        
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _numberPrefab = null;
		#endregion
		#region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
		#endregion

        public NumberMechanic CreateNumber(XElement xElement, float size, Transform parentFloor)
        {
            // The value is passed to Initialize as read, with no range check here.
            int number = XmlHelper.RetrieveInteger(xElement, false, "N");

            GameObject go = Instantiate(_numberPrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);

            NumberMechanic nm = go.GetComponent<NumberMechanic>();
            nm.Initialize(number);
            return nm;
        }
    }
}
