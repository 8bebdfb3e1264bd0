/*
 * Spawns a wall switch and gives it the linked mechanics it triggers. The "R" Ids are resolved
 * against the shared dictionary, and unregistered Ids are skipped. The "S" attribute, parsed into
 * WallElementSide with None as fallback, picks the Left or Right child of the parent wall as the
 * anchor for placement. The WallSwitchMechanic is initialised with the resolved list and the size.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactorySwitch : FactoryBase
    {

        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _switchPrefab = null;
		#endregion

        public WallSwitchMechanic CreateSwitch(XElement xElement, float size, Transform parentWall, Dictionary<string, ILinkedMechanicInterface> allLinkedObjects)
        {
            string sideString = XmlHelper.RetrieveString(xElement, false, "S");
            WallElementSide side = Utility.ParseEnum<WallElementSide>(sideString, WallElementSide.None);

            // Targets must already be in allLinkedObjects, or they drop out of the list without
            // notice.
            string[] _switchIdsArray = XmlHelper.RetrieveArrayOfElements(xElement, "R", "Id");
            List<ILinkedMechanicInterface> _switchLinkedObjects = new List<ILinkedMechanicInterface>();

            foreach (string id in _switchIdsArray)
            {
                ILinkedMechanicInterface current = null;
                if (allLinkedObjects.TryGetValue(id, out current))
                {
                    _switchLinkedObjects.Add(current);
                }
            }

            GameObject go = Instantiate(_switchPrefab);
            // Transform.Find looks for a direct child with that name, so the wall prefab needs
            // children named exactly "Left" and "Right".
            switch (side)
            {
                case WallElementSide.Left:
                    // The left side gets a negative offset (-size) and the right side a positive
                    // one (size).
                    SetTransform(go, parentWall.transform.Find("Left"), -size, size);
                    break;
                case WallElementSide.Right:
                    SetTransform(go, parentWall.transform.Find("Right"), size, size);
                    break;
                // For None or an unparsed side, SetTransform is not called, so the switch keeps
                // the position it had when instantiated.
                case WallElementSide.None:
                    break;
                default:
                    break;
            }
            WallSwitchMechanic ws = go.GetComponent<WallSwitchMechanic>();
            ws.Initialize(_switchLinkedObjects, size);
            return ws;
        }
    }
}
