/*
 * Groups the drain tiles and joints of one drain network so they switch together. ActivateChildren
 * activates every tile and then every joint, and DeActivateChildren deactivates them in the same
 * order.
 */
using System.Collections.Generic;

namespace MazeGame.Core
{
    public class DrainTileHolder
    {
        public List<DrainTileMechanic> DrainTiles { get; set; }

        public List<JointDrainMechanic> DrainJoints { get; set; }

        private bool _isDraining = false;

        public DrainTileHolder()
        {
            DrainTiles = new List<DrainTileMechanic>();
            DrainJoints = new List<JointDrainMechanic>();
        }

        public void ActivateChildren()
        {
            // Repeated activation is ignored until DeActivateChildren resets the flag.
            // Deactivation has no such guard and always runs.
            if (_isDraining) return;
            _isDraining = true;

            foreach (DrainTileMechanic item in DrainTiles)
            {
                item.ActivateDrain();
            }
            foreach (JointDrainMechanic item in DrainJoints)
            {
                item.ActivateJoint();
            }
        }

        public void DeActivateChildren()
        {
            _isDraining = false;
            foreach (DrainTileMechanic item in DrainTiles)
            {
                item.DeactivateDrain();
            }
            foreach (JointDrainMechanic item in DrainJoints)
            {
                item.DeActivateJoint();
            }
        }
    }
}
