/*
 * Collects the tile id and a number for a door, and on confirm builds a PacmanDoorData from them
 * and spawns it. TileId and Number are kept on the panel between uses, so a later door keeps the
 * last number unless SetNumber runs again.
 */
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.Panels
{
	using Core.Serializable;
	using Managers;

	using Util.Extensions;

	public class PacmanDoorOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI	TileIdText;

		public string			TileId	{ get; private set; }
		public int				Number	{ get; private set; }

		public void SetTileId(string id)
		{
			TileId          = id;
			TileIdText.text = id;
		}

		public void SetNumber(TMP_InputField input)
		{
			// Text that does not parse gives 0.
			int.TryParse(input.text, out var number);

			this.Number = number;
		}

		public void Confirm()
		{
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);

			PacmanDoorData door = new PacmanDoorData();

			door.Number = this.Number;
			door.TId = TileId;

			Manager<LevelCreationManager>.Instance.SpawnPacmanDoor(door);
		}

		public void Cancel()
		{
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);
		}
	}
}
