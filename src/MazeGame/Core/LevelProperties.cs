/*
 * Plain data holder for one level's settings and scene references. It is filled elsewhere and
 * contains no logic.
 */
using General.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace MazeGame.Core
{
    public class LevelProperties
    {
        public Transform RefLevel { get; set; }
        public bool IsForcedFullScreen { get; set; }
        public Vector2 LevelSize { get; set; }
        /// <summary>
        /// Grid of floor objects indexed by two coordinates.
        /// </summary>
        public GameObject[,] Floors { get; set; }
        public List<GameObject> Walls { get; set; }
        public List<GameObject> Connections { get; set; }
        /// <summary>
        /// One flag per key colour, telling whether the level contains that key.
        /// </summary>
        public bool[] HasKeyColors { get;  set; }
        public bool HasBridge { get; set; }
        public bool HasPacman { get; set; }

        public PlayerMechanic Player { get; set; }
        /// <summary>
        /// World size of one tile. Floors and keys scale their raycast lengths and flight times by
        /// it.
        /// </summary>
        public float TileSize { get; set; }
        public int NumberOfPortals { get; set; }

        public int MinMoves { get; set; }
        public float MinTime { get; set; }
        public float TotalExtraEnergy { get; set; }
        public float MinEnergyMultiplier { get; set; }
        public float MidEnergyMultiplier { get; set; }

        public Battery HudBattery { get; set; }
        public int Region { get; set; }

        // for new battery meter on gamescreen
        public float TotalEnergy { get; set; }
        /// <summary>
        /// Energy thresholds for earning three and two stars on the game screen's battery meter.
        /// </summary>
        public float ThreeStarEnergy { get; set; }
        public float TwoStarEnergy { get; set; }
        public bool IsTutorial { get; set; }
    }
}
