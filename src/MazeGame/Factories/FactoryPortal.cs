/*
 * Builds paired portals from the level's portal XML elements. CreatePortals walks the list. For
 * each element not already part of a pair, it calls CreatePortalSet, which places portals on the
 * tile named by that element's "TId" and on the tile of the portal its first "R" entry points to.
 * CreatePortalSet registers both in tempInformation.LinkedObjects and links each portal to the
 * other with one shared colour. The returned pair is stored so the partner's element is skipped
 * when the loop reaches it. The pair's index picks the colour, so _colors needs one entry per
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryPortal : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _portalPrefab = null;
        #endregion
        [SerializeField]
        private Color[] _colors;
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion

        public void CreatePortals(List<XElement> portals, TempLevelInformation tempInformation, float size)
        {
            // One slot per pair, assuming two elements per pair: 6 elements give 3 slots.
            XElement[][] uniquePortals = new XElement[portals.Count / 2][];
            int uniquePortalsIndex = 0;
            foreach (XElement element in portals)
            {
                //check if in uniqueportals you already have a portalset
                bool alreadyAPort = false;
                // Compares XElement references, so an element counts as used only if it is the
                // same object returned in an earlier pair.
                for (int i = 0; i < uniquePortals.Length; i++)
                {
                    if (uniquePortals[i] != null)
                    {
                        for (int j = 0; j < uniquePortals[i].Length; j++)
                        {
                            if (uniquePortals[i][j] == element)
                            {
                                alreadyAPort = true;
                            }
                        }
                    }

                }

                if (!alreadyAPort)
                {
                    // uniquePortalsIndex is both the storage slot and the colour index for this
                    // pair.
                    uniquePortals[uniquePortalsIndex] = CreatePortalSet(element, portals, size, tempInformation, uniquePortalsIndex);
                    uniquePortalsIndex++;
                }
            }
        }

        private XElement[] CreatePortalSet(XElement portal1Element, List<XElement> allPortals, float size, TempLevelInformation tempInformation, int colorIndex)
        {
            string id1 = XmlHelper.RetrieveString(portal1Element, false, "Id");

            Transform portal1Tile = GetFloor(XmlHelper.RetrieveString(portal1Element, true, "TId"), tempInformation.Floors).transform;
            bool stateOn = XmlHelper.RetrieveBoolean(portal1Element, false, "O");

            // Only the first "R" entry is used as the partner.
            string[] linkedIds = XmlHelper.RetrieveArrayOfElements(portal1Element, "R", "Id");
            string idToPortal2 = linkedIds[0];

            GameObject go = Instantiate(_portalPrefab);
            go.tag = Tags.PortalFloor.ToString();
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)portal1Tile.position;
            go.transform.localScale = new Vector2(size, size);
            PortalMechanic portal1 = go.GetComponent<PortalMechanic>();

            // Finds the partner by matching its "Id" attribute against that first linked Id.
            XElement portal2Element = allPortals.FirstOrDefault(x => XmlHelper.RetrieveString(x, false, "Id") == idToPortal2);
            Transform portal2Tile = GetFloor(XmlHelper.RetrieveString(portal2Element, true, "TId"), tempInformation.Floors).transform;
            GameObject go2 = Instantiate(_portalPrefab);
            go2.tag = Tags.PortalFloor.ToString();
            go2.transform.SetParent(_parent);
            go2.transform.position = (Vector2)portal2Tile.position;
            go2.transform.localScale = new Vector2(size, size);
            PortalMechanic portal2 = go2.GetComponent<PortalMechanic>();


            // The indexer overwrites an existing entry with the same Id instead of throwing.
            tempInformation.LinkedObjects[id1] = portal1.GetComponent<ILinkedMechanicInterface>();
            tempInformation.LinkedObjects[idToPortal2] = portal2.GetComponent<ILinkedMechanicInterface>();

            // Both portals take their on/off state from the first element's "O". The partner's own
            // "O" is not read.
            portal1.Initialize(id1, portal2, stateOn, _colors[colorIndex]);
            portal2.Initialize(idToPortal2, portal1, stateOn, _colors[colorIndex]);

            return new XElement[2] { portal1Element, portal2Element };

        }

        /// <summary>
        /// tileId is "column,row", for example "3,5", which selects floors[3,5] and returns that
        /// tile's FloorBaseMechanic.
        /// </summary>
        private FloorBaseMechanic GetFloor(string tileId, GameObject[,] floors)
        {
            string[] columnRow = tileId.Split(",".ToCharArray());
            return floors[Convert.ToInt16(columnRow[0]), Convert.ToInt16(columnRow[1])].GetComponent<FloorBaseMechanic>();
        }
    }
}
