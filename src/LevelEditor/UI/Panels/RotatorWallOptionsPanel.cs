/*
 * Builds a rotator wall for a wall id set through SetWallId, then spawns it through the level
 * creation manager. The managers are cached in Start, so Confirm and Cancel need Start to have run
 * first.
 */
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.Panels
{
	using Util.Extensions;

	using Core.Serializable;
	using General.Extensions;
	using Managers;
	
	public class RotatorWallOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI WallIdText;
		
		private LevelCreationManager levelCreationManager;
		private PanelManager         panelManager;

		public string WallId    { get; private set; }
		
		private void Start()
		{
			levelCreationManager = Manager<LevelCreationManager>.Instance;
			panelManager         = Manager<PanelManager>.Instance;
		}

		public void SetWallId(string id)
		{
			WallId = id;
			WallIdText.text = id;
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

			RotatorWallData rotatorWall = new RotatorWallData();

			// The wall id comes from the last SetWallId call, so it stays set for later confirms
			// until it is changed.
			rotatorWall.WId = WallId;

			levelCreationManager.SpawnRotatorWall(rotatorWall);
		}
	}
}
