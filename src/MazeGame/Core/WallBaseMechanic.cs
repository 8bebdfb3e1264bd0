namespace MazeGame.Core
{
    using UnityEngine;
    using MazeGame.Managers;
    using MazeGame.Util;
    using DG.Tweening;
    using General.Extensions;
    /// <summary>
    /// Wall Base Mechanic
    /// </summary>
    public class WallBaseMechanic : MonoBehaviour
    {
        #region Public Properties
        /// <summary>
        /// Get or sets the id of the object.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Get or sets the type of the object.
        /// </summary>
        public JointType Type { get; set; }
        #endregion

    }
}
