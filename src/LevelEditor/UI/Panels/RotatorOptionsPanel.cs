/*
 * Creates a rotator on the current floor tile, with optional walls on its four sides. Confirm
 * builds a RotatorData from the tile id and the clockwise flag. For each side flag that is set, it
 * raycasts from the floor to find a joint and spawns a rotator wall on that joint, and then spawns
 * the rotator itself. The level creation manager must already have CurrentFloor set and the
 * managers cached by Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
	using Util.Extensions;

	using Core.LevelObjects;
	using Core.Serializable;
	using Managers;

	using General.Extensions;
	
	public class RotatorOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI TileIdText;
		
		private LevelCreationManager levelCreationManager;
		private PanelManager         panelManager;

		public string TileId  { get; private set; }
		public string Id      { get; private set; }

		public bool   Clockwise { get; set; }
		
		public bool hasTopWall    { get; set; }
		public bool hasRightWall  { get; set; }
		public bool hasBottomWall { get; set; }
		public bool hasLeftWall   { get; set; }
		
		private void Start()
		{
			// Rotation is clockwise by default until the toggle reports otherwise.
			Clockwise = true;

			levelCreationManager = Manager<LevelCreationManager>.Instance;
			panelManager         = Manager<PanelManager>.Instance;
		}

		public void SetTileId(string id)
		{
			TileId = id;
			TileIdText.text = id;
		}

		public void SetClockwise(Toggle input)
		{
			Clockwise = input.isOn;
		}

		public void Cancel()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}

		public void Confirm()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
			
			RotatorData rotator = new RotatorData();

			rotator.TId       = TileId;
			// The rotator is given an empty Id here rather than one built from the tile.
			rotator.Id        = string.Empty;
			rotator.Clockwise = Clockwise;

			Vector2 direction;

			// Each side is checked on its own; for example, top and left set give up to two walls.
			// A side with no joint found spawns nothing.
			if (hasTopWall)
			{
				direction = new Vector2(0, 1);
				
				JointSettings wallJoint = GetJoint(direction);
				if (wallJoint != null)
				{
					RotatorWallData rotatorWall = new RotatorWallData();
					rotatorWall.WId = wallJoint.Id;
					// CurrentWall is set before each spawn so the manager works with this side's
					// joint.
					levelCreationManager.CurrentWall = wallJoint;
					levelCreationManager.SpawnRotatorWall(rotatorWall);
				}
			}
			if (hasRightWall) {
				direction = new Vector2(1, 0);
				JointSettings wallJoint = GetJoint(direction);
				if (wallJoint != null)
				{
					RotatorWallData rotatorWall = new RotatorWallData();
					rotatorWall.WId = wallJoint.Id;
					levelCreationManager.CurrentWall = wallJoint;
					levelCreationManager.SpawnRotatorWall(rotatorWall);
				}
			}
			if (hasBottomWall)
			{
				direction = new Vector2(0, -1);
				JointSettings wallJoint = GetJoint(direction);
				if (wallJoint != null)
				{
					RotatorWallData rotatorWall = new RotatorWallData();
					rotatorWall.WId                  = wallJoint.Id;
					levelCreationManager.CurrentWall = wallJoint;
					levelCreationManager.SpawnRotatorWall(rotatorWall);
				}
			}
			if (hasLeftWall)
			{
				direction = new Vector2(-1, 0);

				JointSettings   wallJoint   = GetJoint(direction);
				if (wallJoint != null)
				{
					RotatorWallData rotatorWall = new RotatorWallData();
					rotatorWall.WId = wallJoint.Id;
					levelCreationManager.CurrentWall = wallJoint;
					levelCreationManager.SpawnRotatorWall(rotatorWall);
				}
			}
			
			// The walls are spawned before the rotator.
			levelCreationManager.SpawnRotator(rotator);
		}

		/// <summary>
		/// Casts a ray from the centre of the current floor for one tile length against the
		/// Blockable layer mask. Physics2D.Raycast reports only the first collider, so a non-joint
		/// hit returns null even if a joint lies beyond it.
		/// </summary>
		private JointSettings GetJoint(Vector2 direction)
		{
			var hit = Physics2D.Raycast(
				new Vector2(levelCreationManager.CurrentFloor.transform.position.x, levelCreationManager.CurrentFloor.transform.position.y),
				direction,
				levelCreationManager.GetTileSize(),
				(int)levelCreationManager.Blockable);

			// If nothing is hit, hit.collider is null and null is returned.
			if (hit.collider != null && hit.collider.tag == Tags.Joint.ToString())
				return hit.collider.gameObject.GetComponent<JointSettings>();

			return null;
		}
	}
}
