namespace MazeGame.Core
{
    using UnityEngine;
    using MazeGame.Managers;
    using MazeGame.Util;

    /// <summary>
    /// Wall Base Mechanic
    /// </summary>
    public class WallPuzzleElementBaseMechanic : MonoBehaviour
    {
        /// <summary>
        /// Gets or sets the wall id of the wall the wall buttons and wall switches are linked to 
        /// </summary>
        public string WallId { get; set; }

    }
}
