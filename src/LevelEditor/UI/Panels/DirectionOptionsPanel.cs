/*
 * Edits a direction element on a maze tile, which has a start direction and a clockwise flag.
 * AddNewElement builds fresh DirectionData from the current widget values and points the confirm
 * button at Confirm, which spawns the element through LevelCreationManager. EditExistingElement
 * loads the given data into the widgets and points the confirm button at Save, which writes the
 * data back into the element's DirectionSettings. Each exit sets the manager state to None,
 * returns to the MazeOptions panel and clears _data. Because of that, an element must be opened
 * again before the widget callbacks next write to _data.
 */
using General.Extensions;
using General.Util;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
    public class DirectionOptionsPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _tileIdText;
        [SerializeField] private Toggle _clockwiseToggle;
        [SerializeField] private TMP_Dropdown _startInput;
        [SerializeField] private Button _confirmButton;

        private LevelCreationManager _levelCreationManager;
        private PanelManager _panelManager;

        // Direction data
        private DirectionData _data;

        // Reference to direction
        private DirectionSettings _directionSettings;

        private void Awake()
        {
            // Gives the widget callbacks an object to write into before any element has been
            // opened.
            _data = new DirectionData();
        }

        private void Start()
        {
            // The managers are resolved here in Start, not in Awake, so they are only available
            // once Start has run.
            _levelCreationManager = Manager<LevelCreationManager>.Instance;
            _panelManager = Manager<PanelManager>.Instance;
        }

        public void AddNewElement(string id)
        {
            SetTileId(id);
        }

        public void SetClockwise()
        {
            _data.Clockwise = _clockwiseToggle.isOn;
        }
        
        public void SetStartDirection()
        {
            // Reads the selected option by index, then parses its text as a DirectionOrientation
            // name, passing Up as the default.
            var pos = _startInput.value;
            _data.StartDirection =
                Utility.ParseEnum(_startInput.options[pos].text, DirectionOrientation.Up);
        }

        public void EditExistingElement(DirectionData data, DirectionSettings settings)
        {
            _tileIdText.text = data.Id;
            _data = data;
            _directionSettings = settings;
            
            _clockwiseToggle.isOn = data.Clockwise;
            // The dropdown index is taken from the enum's integer value, so the option order must
            // follow DirectionOrientation's numbering for the right entry to show.
            _startInput.value = (int) data.StartDirection;

            // Clearing the listeners first leaves the button with only the Save action, not also a
            // Confirm action left over from an earlier new element.
            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }

        private void Save()
        {
            _directionSettings.Data = _data;
            // The rotation is taken from the saved start direction after the new data has been
            // assigned.
            _directionSettings.SetRotation(_data.StartDirection);
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            _data = null;
        }
        
        public void Confirm()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            // The tile id is read back from the label that SetTileId filled.
            _data.TId = _tileIdText.text;
            _levelCreationManager.SpawnDirection(_data);
            
            _data = null;
        }

        public void Cancel()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            _data = null;
        }

        private void SetTileId(string id)
        {
            _tileIdText.text = id;
            // These defaults are replaced at once by SetStartDirection and SetClockwise below,
            // which read the widgets, so the new data matches what the panel shows.
            _data = new DirectionData
            {
                StartDirection = DirectionOrientation.None,
                Clockwise = true,
                TId = id
            };
            
            SetStartDirection();
            SetClockwise();
            
            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Confirm();
            });
        }
    }
}
