/*
 * Rotator tile with a spin direction and one flag per side for a wall. Awake sets the selection
 * renderer and an Id like "Rotator5432", and uses that Id as the object name.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class RotatorSettings : SelectableSettingsBase
	{
		public string TileId { get; set; }

		public bool Clockwise { get; set; }

		/// <summary>
		/// The four side flags record which edges of the rotator carry a wall: top, right, bottom
		/// and left.
		/// </summary>
		public bool hasTopWall { get; set; }

		public bool hasRightWall { get; set; }

		public bool hasBottomWall { get; set; }

		public bool hasLeftWall { get; set; }

		public override void Awake()
		{
			base.Awake();

			spriteRenderer = GetComponent<SpriteRenderer>();
			// Set initial Id.
			Id = string.Format("Rotator{0}", GetInstanceID());
			gameObject.name = Id;
		}
	}
}
