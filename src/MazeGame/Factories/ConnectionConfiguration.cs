/*
 * Data holder pairing a grid cell's column, row and size with its walls, keyed by string.
 */
namespace MazeGame.Factories
{
    using System.Collections.Generic;
    using MazeGame.Core;
    using UnityEngine;

    public class ConnectionConfiguration
    {
        public int Column;

        public int Row;

        public float Size;

        public Dictionary<string, WallBaseMechanic> Walls;
    }
}
