/*
 * Plain floor that adds only a checkpoint flag. Its Awake and Start just call the base versions.
 */
using UnityEngine;

namespace MazeGame.Core
{
    public class FloorNormalMechanic : FloorBaseMechanic
    {
        public bool IsCheckpoint { get; set; }

        private void Awake()
        {
            base.Awake();
        }

        void Start()
        {
            base.Start();
        }
    }
}
