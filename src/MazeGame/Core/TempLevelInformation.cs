/*
 * Data holder for a level's temporary layout: the floor grid, walls and linked objects keyed by
 * string ID, drain tiles, connections, and the number of portals placed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MazeGame.Core
{
    public class TempLevelInformation
    {
        public string LevelId { get; set; }
        public GameObject[,] Floors { get; set; }
        public Dictionary<string, WallBaseMechanic> Walls { get; set; }
        public Dictionary<string, ILinkedMechanicInterface> LinkedObjects { get; set; }
        public List<DrainTileMechanic> DrainTiles { get; set; }
        public List<GameObject> Connections { get; set; }

        public int AmountOfSetPortals { get; set; }
    }
}
