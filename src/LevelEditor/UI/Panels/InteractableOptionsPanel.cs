/*
 * Configures a button or a switch on a wall, including the ids of the objects it is linked to,
 * which are held by LinkerOptionsPanelBase. _isButton decides which data and settings pair each
 * handler uses. It comes from LevelCreationManager.JointElementType for new elements and from
 * EditButton or EditSwitch for existing ones. New elements get fresh data and a confirm that
 * spawns them; existing elements reuse their data and a confirm that saves. Confirm and Save do
 * nothing while the state is SetLinkedObjects. Each exit resets the state, returns to MazeOptions,
 * clears the linked objects and nulls both data fields.
 */
using System.Collections.Generic;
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
    public class InteractableOptionsPanel : LinkerOptionsPanelBase
    {
        //UI Elements
        [SerializeField] private TextMeshProUGUI _wallIdText;
        [SerializeField] private TMP_Dropdown _sideOptions;
        [SerializeField] private TMP_InputField _timerText;
        [SerializeField] private Button _confirmButton;

        //Is this a button or a switch?
        private bool _isButton;

        //Data
        private ButtonData _buttonData;
        private ButtonSettings _buttonSettings;
        
        private SwitchData _switchData;
        private SwitchSettings _switchSettings;

        private void Awake()
        {
            _buttonData = new ButtonData();
            _switchData = new SwitchData();
            
            // These manager fields come from the base class, and are set here in Awake.
            _levelCreationManager = Manager<LevelCreationManager>.Instance;
            _panelManager = Manager<PanelManager>.Instance;

            LinkedObjectsIds = new List<string>();
            // The timer field starts out showing 0.
            _timerText.text = "0";
        }

        private void Start()
        {
            LinkedObjects = new List<SelectableSettingsBase>();
        }

        public void SetSide()
        {
            // The side is matched on the exact option text; any other text leaves Side unchanged,
            // so a new element keeps None.
            var choice = _sideOptions.options[_sideOptions.value].text;
            if (choice == "Right / Down")
            {
                if (_isButton)
                {
                    _buttonData.Side = WallElementSide.Right;
                }
                else
                {
                    _switchData.Side = WallElementSide.Right;
                }
            }
            else if (choice == "Left / Top")
            {
                if (_isButton)
                {
                    _buttonData.Side = WallElementSide.Left;
                }
                else
                {
                    _switchData.Side = WallElementSide.Left;
                }
            }
        }

        public void SetTimer()
        {
            // Only buttons have a timer; a failed parse gives 0, and for a switch the value is
            // dropped.
            float.TryParse(_timerText.text, out float timer);
            if (_isButton)
            {
                _buttonData.Timer = timer;
            }
        }

        // Spawn a Button or a Switch
        public void AddNewElement(string id)
        {
            SetWallId(id);
        }

        public void EditSwitch(SwitchData data, SwitchSettings settings)
        {
            _isButton = false;
            _wallIdText.text = data.WId;
            // This assigns a reference to the same list, not a copy, so changes to the links
            // change data.R directly.
            LinkedObjectsIds = data.R;

            // The side dropdown is hidden while editing, so an existing element's side cannot be
            // changed here.
            _sideOptions.gameObject.SetActive(false);
            _timerText.gameObject.SetActive(false);
            
            _switchData = data;
            _switchSettings = settings;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }

        public void EditButton(ButtonData data, ButtonSettings settings)
        {
            _isButton = true;
            _wallIdText.text = data.WId;
            LinkedObjectsIds = data.R;

            _sideOptions.gameObject.SetActive(false);
            // Unlike a switch, a button shows its timer, so the edit can change it.
            _timerText.gameObject.SetActive(true);
            _timerText.text = data.Timer.ToString();
            
            Debug.Log($"{data.Timer}, time + text: {_timerText.text}");

            _buttonData = data;
            _buttonSettings = settings;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }

        private void Save()
        {
            if (_levelCreationManager.State == State.SetLinkedObjects)
            {
                return;
            }

            if (_isButton)
            {
                // Hard set the new data
                _buttonSettings.Data = _buttonData;
                // R is set again after Data so that the element keeps the panel's current link
                // list.
                _buttonSettings.Data.R = LinkedObjectsIds;
            }
            else
            {
                _switchSettings.Data = _switchData;
                _switchSettings.Data.R = LinkedObjectsIds;
            }

            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            // Called from the base class, so the linked selection is cleared before the next
            // element opens.
            ResetLinkedObjects();

            _switchData = null;
            _buttonData = null;
        }

        public void Confirm()
        {
            if (_levelCreationManager.State == State.SetLinkedObjects)
            {
                return;
            }
            
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);

            if (_isButton)
            {
                _buttonData.R = LinkedObjectsIds;
                _buttonData.WId =_wallIdText.text;
                _levelCreationManager.SpawnButton(_buttonData);
            }
            else
            {
                _switchData.R = LinkedObjectsIds;
                _switchData.WId = _wallIdText.text;
                _levelCreationManager.SpawnSwitch (_switchData);
            }
            
            ResetLinkedObjects();

            _switchData = null;
            _buttonData = null;
        }

        public void Cancel()
        {
            _levelCreationManager.State = State.None;
            _panelManager.GoToPanel(PanelType.MazeOptions);
            
            ResetLinkedObjects();
            
            _switchData = null;
            _buttonData = null;
        }

        private void SetWallId(string id)
        {
            _wallIdText.text = id;
            // For a new element, the type of element being placed sets whether this is a button or
            // a switch.
            _isButton = _levelCreationManager.JointElementType == JointElementType.Button;

            if (!_isButton)
            {
                _timerText.gameObject.SetActive(false);

                _switchData = new SwitchData
                {
                    Side = WallElementSide.None,
                    R = new List<string>(),
                    WId = id
                };
            }
            else
            {
                _timerText.gameObject.SetActive(true);
                
                _buttonData = new ButtonData
                {
                    Side = WallElementSide.None,
                    R = new List<string>(),
                    WId = id,
                    Timer = 0
                };
            }

            // These run only after _isButton and the new data are set, because both write into the
            // object that _isButton selects.
            SetSide();
            SetTimer();
            
            // The side can only be chosen when the element is new; the edit methods hide this
            // dropdown.
            _sideOptions.gameObject.SetActive(true);

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() =>
            {
                Confirm();
            });
        }
    }
}
