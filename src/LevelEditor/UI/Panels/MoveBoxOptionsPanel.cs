/*
 * Configures a move box for a tile, either as a new box spawned through the level creation manager
 * or as an edit of an existing one. SetTileId and EditExistingElement each rebind the confirm
 * button, to Confirm for a new box or to Save for an existing one. The chosen BoxType is kept in
 * Data, which Confirm passes on when it spawns the box.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
	using Core.LevelObjects;
	using Core.Serializable;
	using Managers;
	
	using TMPro;
	
	using Util.Extensions;

	using General.Util;
	using General.Extensions;

	public class MoveBoxOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI TileIdText;
		public TMP_Dropdown    TypeInput;
		public Button          ConfirmButton;
		
		private MoveBoxData     Data;
		private MoveBoxSettings box;

		private void Awake()
		{
			Data = new MoveBoxData();
		}

		/// <summary>
		/// A new MoveBoxData is created for each new box so no values carry over from an earlier
		/// box. The current dropdown choice is read at once, so Type is set even if the user never
		/// touches the dropdown.
		/// </summary>
		public void SetTileId(string id)
		{
			TileIdText.text = id;
			Data = new MoveBoxData();
			SetType();
			
			// Removing the listeners first leaves exactly one action on the button; otherwise a
			// click would both spawn and save.
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Confirm());
		}

		public void SetType()
		{
			// Parses the selected option's label as a BoxType and passes BoxType.None as the
			// default.
			Data.Type = Utility.ParseEnum(TypeInput.options[TypeInput.value].text, BoxType.None);
		}

		public void EditExistingElement(MoveBoxData data, MoveBoxSettings settings)
		{
			TileIdText.text = data.TId;

			// Depends on the dropdown's option index equalling the enum's numeric value.
			TypeInput.value = (int) data.Type;

			Data = data;
			box  = settings;
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Save());
		}

		private void Save()
		{
			box.Data = Data;
			
			box.SetType(Data.Type);
			
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);
		}

		public void Confirm()
		{
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);

			// The tile id is taken from the label text that SetTileId wrote.
			Data.TId = TileIdText.text;
			Manager<LevelCreationManager>.Instance.SpawnMoveBox(Data);
		}

		public void Cancel()
		{
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);
		}
	}
}
