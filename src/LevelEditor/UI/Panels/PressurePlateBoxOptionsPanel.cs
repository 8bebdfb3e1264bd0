/*
 * Sets up a pressure plate box and the objects it is linked to, using the link selection from
 * LinkerOptionsPanelBase. Start creates the link lists and caches the level creation manager,
 * which the base class needs before any toggle. Save and Confirm do nothing while the editor is
 * still in link mode, so the user must first close the selection. Both of them, and Cancel, clear
 * the links afterwards.
 */
using System.Collections.Generic;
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

	public class PressurePlateBoxOptionsPanel : LinkerOptionsPanelBase
	{
		public TextMeshProUGUI TileIdText;
		public Button ConfirmButton;
		
		private PressurePlateBoxData     Data;
		private PressurePlateBoxSettings PressurePlateBox;

		private void Awake()
		{
			Data = new PressurePlateBoxData();
		}

		private void Start()
		{
			LinkedObjectsIds = new List<string>();
			LinkedObjects    = new List<SelectableSettingsBase>();

			_levelCreationManager  = Manager<LevelCreationManager>.Instance;
		}

		public void SetTileId(string Id)
		{
			TileIdText.text = Id;
			// Fresh data for every new box, so an edited box's tile never passes to this one.
			Data = new PressurePlateBoxData();
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Confirm());
		}

		public void EditExistingElement(PressurePlateBoxData Data, PressurePlateBoxSettings settings)
		{
			TileIdText.text   = Data.TId;
			// Shares the box's own list, so links added here show up in Data.R without copying.
			LinkedObjectsIds  = Data.R;

			this.Data             = Data;
			this.PressurePlateBox = settings;
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Save());
		}

		private void Save()
		{
			if (Manager<LevelCreationManager>.Instance.State != State.SetLinkedObjects)
			{
				PressurePlateBox.Data = Data;
				// The list is handed to Data. ResetLinkedObjects then gives the panel new lists,
				// so Data.R keeps this box's links.
				Data.R            = LinkedObjectsIds;
				
				Manager<LevelCreationManager>.Instance.State = State.None;
				Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);
				// As after Confirm and Cancel, so the next box starts without this box's links.
				ResetLinkedObjects();
			}
		}

		public void Confirm()
		{
			if (Manager<LevelCreationManager>.Instance.State != State.SetLinkedObjects)
			{
				Manager<LevelCreationManager>.Instance.State = State.None;
				Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);

				Data.TId = TileIdText.text;
				Data.R = LinkedObjectsIds;

				Manager<LevelCreationManager>.Instance.SpawnPressurePlateBox(Data);
				ResetLinkedObjects();
			}
		}

		public void Cancel()
		{
			Manager<LevelCreationManager>.Instance.State = State.None;
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);
			ResetLinkedObjects();
		}
	}
}
