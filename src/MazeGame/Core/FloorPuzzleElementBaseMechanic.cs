/*
 * Base for items placed on floors. It provides an Id and caches the LevelManager in Awake for
 * subclasses to use.
 */
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core
{
    public class FloorPuzzleElementBaseMechanic : MonoBehaviour
    {
        public string Id { get; protected set; }

        protected LevelManager levelManager;

        public void Awake()
        {
            levelManager = Manager<LevelManager>.Instance;
        }

        public void Update()
        {

        }
    }
}
