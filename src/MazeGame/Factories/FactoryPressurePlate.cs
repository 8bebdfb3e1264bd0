/*
 * Spawns a pressure plate on a floor tile and gives it the linked mechanics it controls. Each "R"
 * child's Id is looked up in the shared dictionary of linked objects. Ids not yet registered are
 * skipped without a warning, so targets must be created and registered before the plate.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryPressurePlate : FactoryBase
    {
		#region Inspectorfields Objects
        [SerializeField]
        private GameObject _pressurePlatePrefab = null;
		#endregion
		#region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
		#endregion

        public PressurePlateMechanic CreatePressurePlate(XElement infoElement, float size, Transform parentFloor, Dictionary<string, ILinkedMechanicInterface> allLinkedObjects)
        {
            string[] _pressLinkedIds = XmlHelper.RetrieveArrayOfElements(infoElement, "R", "Id");
            List<ILinkedMechanicInterface> _pressLinkedObjects = new List<ILinkedMechanicInterface>();

            foreach (string id in _pressLinkedIds)
            {
                ILinkedMechanicInterface current = null;
                // TryGetValue keeps a missing Id from throwing. Duplicate Ids in the XML add the
                // same target more than once.
                if (allLinkedObjects.TryGetValue(id, out current))
                {
                    _pressLinkedObjects.Add(current);
                }
            }

            GameObject go = Instantiate(_pressurePlatePrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);
            PressurePlateMechanic pp = go.GetComponent<PressurePlateMechanic>();
            pp.Initialize(_pressLinkedObjects);
            return pp;
        }
    }
}
