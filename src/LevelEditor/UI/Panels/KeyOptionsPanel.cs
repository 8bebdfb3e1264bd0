/*
 * Edits the colour of a key on a floor tile. AddNewElement builds fresh KeyData from the dropdown
 * and points the confirm button at Confirm, which spawns the key. OpenExistingElement loads the
 * given data and points the button at Save, which writes the data into the KeySettings and
 * recolours the key. Exits set the manager state to None and return to the MazeOptions panel.
 * Unlike the door and direction panels, _data is kept afterwards.
 */
using General.Extensions;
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
    public class KeyOptionsPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _tileIdText;
        [SerializeField] private TMP_Dropdown _colorDropdownInput;
        [SerializeField] private Button _confirmButton;
        
        private LevelCreationManager _levelCreationManager;
        private PanelManager _panelManager;

        // Key data
        private KeyData _data;

        // Key Settings
        private KeySettings _keySettings;

        private void Awake()
        {
            // Gives the dropdown callback an object to write into before any key has been opened.
            _data = new KeyData();
        }

        private void Start()
        {
            _levelCreationManager = Manager<LevelCreationManager>.Instance;
            _panelManager = Manager<PanelManager>.Instance;
        }

        public void SetColor()
        {
            // Stored as the dropdown index; Save casts it to KeyColor, so the option order must
            // follow that enum.
            _data.Color = _colorDropdownInput.value;
        }

        public void AddNewElement(string id)
        {
            SetTileID(id);
        }

        public void OpenExistingElement(KeyData data, KeySettings settings)
        {
            _tileIdText.text = data.TId;
            
            _data = data;
            _keySettings = settings;
            // Shows the saved colour by index, which relies on the same option order.
            _colorDropdownInput.value = data.Color;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }

        public void Save()
        {
            _keySettings.Data = _data;
            _keySettings.SetColor((KeyColor) _data.Color);
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
        }

        public void Confirm()
        {
            // Confirm does nothing while links are being set; Save has no such check.
            if (_levelCreationManager.State == State.SetLinkedObjects)
            {
                return;
            }
            
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            _data.TId = _tileIdText.text;
            _levelCreationManager.SpawnKey(_data);
        }
        
        public void Cancel()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
        }

        private void SetTileID(string id)
        {
            _tileIdText.text = id;
            // The default colour 0 is replaced at once by SetColor below, which reads the
            // dropdown.
            _data = new KeyData
            {
                Color = 0,
                TId = id
            };

            SetColor();

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Confirm();
            });
        }
    }
}
