namespace MazeGame.Core
{
    using UnityEngine;
    using MazeGame.Managers;
    using MazeGame.Util;
    using DG.Tweening;

    /// <summary>
    /// Spawns the dynamic joint in the gameplay in which he can spawn an wall piece.
    /// </summary>
    public class WalkOverMechanic : MonoBehaviour
    {
        #region Private Serializable Fields
        /// <summary>
        /// Defines the blockable that need to be spawned at the start of the game.
        /// </summary>
        [SerializeField] private GameObject _blockableJoint;
        #endregion

        #region Public Methods
        /// <summary>
        /// This spawns a new blockable joint and places him on the grid.
        /// </summary>
        public void SpawnNewBlockableJoint()
        {
            //Spawn the new blockable joint and set the position.
            GameObject spawnedBlockableJoint = Instantiate(this._blockableJoint);
            // The copy joins this object's parent, so it sits in the same level hierarchy and is
            // cleared with it.
            spawnedBlockableJoint.transform.parent = this.transform.parent;
            // Position is world space, while rotation and scale are copied as local values, which
            // match only because both share the same parent.
            spawnedBlockableJoint.transform.position = this.transform.position;
            spawnedBlockableJoint.transform.localRotation = this.transform.localRotation;
            spawnedBlockableJoint.transform.localScale = this.transform.localScale;
        }
        #endregion
    }
}
