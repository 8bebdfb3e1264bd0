/*
 * Edits a door on a wall, which has a colour index and a closed flag. AddNewElement creates fresh
 * DoorData from the widgets and wires the confirm button to Confirm, which spawns the door.
 * EditExistingElement loads the given data and wires the button to Save, which writes the data
 * back into the DoorSettings and applies its colour and closed state to it. Each exit returns the
 * manager to State.None, switches to the MazeOptions panel and nulls _data.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
    public class DoorOptionsPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _wallIdText;
        [SerializeField] private TMP_Dropdown _colorDropdownInput;
        [SerializeField] private Toggle _isClosedToggle;
        [SerializeField] private Button _confirmButton;

        private LevelCreationManager _levelCreationManager;
        private PanelManager _panelManager;

        // Door data
        private DoorData _data;

        private DoorSettings _doorSettings;
        

        private void Awake()
        {
            // Gives the toggle and dropdown callbacks an object to write into before any door has
            // been opened.
            _data = new DoorData();
        }

        private void Start()
        {
            _levelCreationManager = Manager<LevelCreationManager>.Instance;
            _panelManager = Manager<PanelManager>.Instance;
        }

        // This is used in the editor
        public void SetIsOpen()
        {
            // Despite the method name, the toggle sets IsClosed, so the toggle being on means the
            // door is closed.
            _data.IsClosed = _isClosedToggle.isOn;
        }
        
        public void SetColor()
        {
            // The colour is stored as the dropdown index; Save casts it to DoorColor, so the
            // option order must follow that enum.
            _data.Color = _colorDropdownInput.value;
        }

        public void AddNewElement(string id)
        {
            SetWallId(id);
        }

        public void EditExistingElement(DoorData data, DoorSettings settings)
        {
            _wallIdText.text = data.WId;
            _data = data;
            _doorSettings = settings;

            _isClosedToggle.isOn = data.IsClosed;
            
            // The saved index is put straight back into the dropdown, which relies on the same
            // option order.
            _colorDropdownInput.value = data.Color;
            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }
        
        public void Save()
        {
            _doorSettings.Data = _data;
            // The colour and closed state are applied to the door object from the data just
            // assigned.
            _doorSettings.SetColor((DoorColor)_data.Color);
            _doorSettings.SetClosed(_data.IsClosed);
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            _data = null;
        }

        public void Confirm()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            // The wall id comes from the label that SetWallId filled.
            _data.WId = _wallIdText.text;
            _levelCreationManager.SpawnDoor(_data);
            
            _data = null;
        }

        public void Cancel()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            _data = null;
        }

        private void SetWallId(string id)
        {
            _wallIdText.text = id;
            // These defaults are replaced at once by the two setters below, which read the current
            // toggle and dropdown.
            _data = new DoorData
            {
                Color = 0,
                IsClosed = true,
                WId = id
            };
            
            SetIsOpen();
            SetColor();

            // Shows the closed toggle for new doors.
            _isClosedToggle.gameObject.SetActive(true);

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Confirm();
            });
        }
    }
}
