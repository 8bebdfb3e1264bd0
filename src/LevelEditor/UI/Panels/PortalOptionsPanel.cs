/*
 * Builds a pair of linked portals from two floor tiles the user selects while the editor is in
 * SetPortals mode. ToggleSetPortals enters that mode, and on its second press moves the picked
 * TempTiles into Tiles. Confirm is ignored while picking, so the user must finish the selection
 * first; it then creates two PortalData entries that name each other and spawns them with their
 * tiles. OnEnable clears all lists each time the panel opens.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
	using Core.LevelObjects;
	using Core.Serializable;
	using Managers;

	using Util.Extensions;

	public class PortalOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI SetPortalsText;

		private LevelCreationManager levelCreationManager;
		private PanelManager         panelManager;

		public bool               IsOn { get; private set; }

		public List<string>       Ids      { get; private set; }

		public List<FloorSettings> Tiles { get; set; }

		public List<FloorSettings> TempTiles { get; set; }

		private void Start()
		{
			// Portals are on by default until the toggle reports otherwise.
			IsOn = true;

			levelCreationManager = Manager<LevelCreationManager>.Instance;
			panelManager         = Manager<PanelManager>.Instance;
		}

		private void OnEnable()
		{
			TempTiles = new List<FloorSettings>();
			Tiles     = new List<FloorSettings>();

			Ids = new List<string>();

			// Two empty placeholders make sure indices 0 and 1 exist before Confirm writes to
			// them.
			Ids.Add("");
			Ids.Add("");
		}

		public void SetIsOn(Toggle input)
		{
			IsOn = input.isOn;
		}

		public void ToggleSetPortals()
		{
			if (levelCreationManager.State == State.SetPortals)
			{
				levelCreationManager.State = State.None;
				SetPortalsText.text     = "Set 2 Portals";
				
				// Confirmed tiles are copied before ResetTiles clears TempTiles.
				ConfirmTiles();
				ResetTiles();
			}
			else
			{
				levelCreationManager.State = State.SetPortals;
				SetPortalsText.text     = "Confirm both Portals";
			}
		}

		/// <summary>
		/// Goes through the confirmed Tiles, not TempTiles.
		/// </summary>
		public void DeselectTiles()
		{
			foreach (var Tile in Tiles)
				Tile.DeSelect();
		}

		public void ResetTiles()
		{
			DeselectTiles();
			TempTiles = new List<FloorSettings>();
		}

		private void ConfirmTiles()
		{
			Tiles = new List<FloorSettings>();

			foreach (var Tile in TempTiles)
			{
				Tile.DeSelect();
				Tiles.Add(Tile);
			}
		}

		public void Cancel()
		{
			ResetTiles();

			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}

		public void Confirm()
		{
			if (levelCreationManager.State != State.SetPortals)
			{
				levelCreationManager.State = State.None;
				panelManager.GoToPanel(PanelType.MazeOptions);

				// Needs at least two confirmed tiles. For example, tile id "3-4" gives
				// "Portal0-3-4". Each portal's R holds the other portal's id, so the pair points
				// at each other.
				Ids[0] = $"Portal0-{Tiles[0].Id}";
				Ids[1] = $"Portal1-{Tiles[1].Id}";

				var Portals = new List<PortalData>()
				{
					new PortalData()
					{
						Id   = Ids[0],
						IsOn = IsOn,
						TId  = Tiles[0].Id,
						R    = new List<string>() { Ids[1] }
					},
					new PortalData()
					{
						Id   = Ids[1],
						IsOn = IsOn,
						TId  = Tiles[1].Id,
						R    = new List<string>() { Ids[0] }
					}
				};

				levelCreationManager.SpawnPortals(Portals, Tiles);
			}
		}
	}
}
