/*
 * Configures a numbered tile object, either as a new one spawned through the level creation
 * manager or as an edit of an existing one. The number typed into NumberInput is kept in Data, and
 * the confirm button is rebound to Confirm or to Save depending on which setup method ran last.
 * The managers are cached in Start, so Save, Confirm and Cancel need Start to have run first.
 */
using TMPro;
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
	
	public class NumberOptionsPanel : MonoBehaviour
	{
		public TextMeshProUGUI TileIdText;
		public TMP_InputField NumberInput;
		public Button ConfirmButton;
		
		private LevelCreationManager levelCreationManager;
		private PanelManager         panelManager;

		private NumberData Data;
		private NumberSettings number;

		private void Awake()
		{
			Data = new NumberData();
		}

		private void Start()
		{
			levelCreationManager = Manager<LevelCreationManager>.Instance;
			panelManager         = Manager<PanelManager>.Instance;
		}

		/// <summary>
		/// Starts each new number with fresh data and reads the input at once, so Number matches
		/// whatever text is already in the field.
		/// </summary>
		public void SetTileId(string id)
		{
			TileIdText.text = id;
			Data = new NumberData();
			SetNumber();
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Confirm());
		}

		public void SetNumber()
		{
			// The local number hides the field of the same name, which stays unchanged. On text
			// that does not parse, TryParse yields 0; for example, "abc" stores 0.
			int.TryParse(NumberInput.text, out var number);

			Data.Number = number;
		}

		public void EditExistingElement(NumberData data, NumberSettings settings)
		{
			TileIdText.text = data.TId;

			Data   = data;
			number = settings;

			// Fills the input with the stored value so that editing starts from the current
			// number.
			NumberInput.text = data.Number.ToString();
			
			ConfirmButton.onClick.RemoveAllListeners();
			ConfirmButton.onClick.AddListener(() => Save());
		}

		private void Save()
		{
			// The settings object gets the edited data and is also told the number directly
			// through SetNumber.
			number.Data = Data;
			
			number.SetNumber(Data.Number);
			
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}

		public void Confirm()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);

			Data.TId = TileIdText.text;
			levelCreationManager.SpawnNumber(Data);
		}

		public void Cancel()
		{
			levelCreationManager.State = State.None;
			panelManager.GoToPanel(PanelType.MazeOptions);
		}
	}
}
