/*
 * Holds only the tile Id a key sits on, with no behaviour.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class PacmanKeySettings : MonoBehaviour
	{
		public string TileId { get; set; }
	}
}
