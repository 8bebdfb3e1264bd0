/*
 * Configures a pick-up on a tile by type and amount, either as a new pick-up spawned through the
 * level creation manager or as an edit of an existing one. SetTileId and EditExistingElement
 * rebind the confirm button to Confirm or to Save. The managers are cached in Awake, so they are
 * ready before any of these calls.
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

	using General.Extensions;
	using General.Util;
	
	public class PickUpOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI TileIdText;
		public TMP_Dropdown TypeDropdown;
		public TMP_Dropdown AmountDropdown;
		public Button ConfirmButton;
		
		private LevelCreationManager levelCreationManager;
		private PanelManager         panelManager;

		private PickUpData         Data;
		private PickUpSettings pickUp;

		private void Awake()
		{
			Data = new PickUpData();
			
			levelCreationManager = Manager<LevelCreationManager>.Instance;
			panelManager         = Manager<PanelManager>.Instance;
		}

		/// <summary>
		/// Fresh data is created and both dropdowns are read at once, so the type and amount are
		/// set even if the user changes neither dropdown.
		/// </summary>
		public void SetTileId(string id)
		{
			TileIdText.text = id;
			Data = new PickUpData();
			SetType();
			SetAmount();
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Confirm());
		}

		public void SetType()
		{
			// Parses the option label as a PickUpType and passes PickUpType.None as the default.
			// SetAmount does the same for PickUpAmount.
			Data.Type = Utility.ParseEnum(TypeDropdown.options[TypeDropdown.value].text, PickUpType.None);
		}

		public void SetAmount()
		{
			Data.Amount = Utility.ParseEnum(AmountDropdown.options[AmountDropdown.value].text, PickUpAmount.None);
		}

		public void EditExistingElement(PickUpData data, PickUpSettings settings)
		{
			TileIdText.text = data.TId;
			Data            = data;
			pickUp          = settings;

			// Depends on each dropdown's option index equalling the enum's numeric value.
			TypeDropdown.value   = (int) data.Type;
			AmountDropdown.value = (int) data.Amount;
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Save());
		}

		public void Save()
		{
			pickUp.Data = Data;

			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}

		public void Confirm()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);

			Data.TId = TileIdText.text;
			levelCreationManager.SpawnPickUp(Data);
		}

		public void Cancel()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}
	}
}
