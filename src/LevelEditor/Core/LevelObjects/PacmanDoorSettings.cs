/*
 * Holds a tile Id and an integer Number for a door, with no behaviour.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class PacmanDoorSettings : MonoBehaviour
	{
		public string TileId { get; set; }

		public int Number { get; set; }
	}
}
