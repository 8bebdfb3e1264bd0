/*
 * Holds only the tile Id a battery sits on, with no behaviour.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class BatterySettings : MonoBehaviour
	{
		public string TileId { get; set; }
	}
}
