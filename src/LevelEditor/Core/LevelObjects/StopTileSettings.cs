/*
 * Holds only the tile Id of a stop tile, with no behaviour.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
    public class StopTileSettings : MonoBehaviour
	{
		public string TileId { get; set; }
    }
}
