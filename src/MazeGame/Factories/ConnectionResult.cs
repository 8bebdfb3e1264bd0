/*
 * Result data: lists of connection prefabs and Euler rotations, plus a 2D position.
 */
namespace MazeGame.Factories
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ConnectionResult
    {
        public List<GameObject> ConnectionPrefabs = new List<GameObject>();

        public List<Vector3> EulerRotations = new List<Vector3>();

        public Vector2 Position;
    }
}
