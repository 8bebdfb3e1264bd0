/*
 * Keeps the level editor's screens, option panels and pop-ups in three dictionaries built in Awake
 * from inspector references, and shows one screen, at most one panel and at most one pop-up by
 * toggling their GameObjects. GoToScreen, GoToPanel, ShowPopup and HidePopup record the choice in
 * CurrentScreen, CurrentPanel and CurrentPopup, which the other methods read to find what is open.
 * The two selection methods take the chosen element type from a pop-up's dropdown into
 * LevelCreationManager and close the pop-up. They then either spawn the element at once or set the
 * editor state to SetProperties, open the matching panel and pass it the id of the current floor
 * or wall. Awake has to run before any of these calls, because the dictionaries stay null until
 * then.
 */
using System.Collections.Generic;
using General.Util;
using LevelEditor.UI.Panels;
using LevelEditor.UI.PopUps;
using LevelEditor.Util.Extensions;
using TMPro;
using UnityEngine;

namespace LevelEditor.Managers
{
    /// <summary>
    /// Switches the editor's screens, its option panels (one at a time) and the pop-ups shown over
    /// them. A pop-up being open blocks the editing input of LevelCreationManager.
    /// </summary>
    public class PanelManager : Manager<PanelManager>
    {
        #region Screens
        /// <summary>
        /// Each screen field is mapped to its ScreenType in Awake. A field left empty in the
        /// inspector becomes a null dictionary value, which SetActive skips.
        /// </summary>
        [SerializeField] private GameObject _mainScreen;
        [SerializeField] private GameObject _newScreen;
        [SerializeField] private GameObject _importScreen;
        [SerializeField] private GameObject _manualScreen;
        [SerializeField] private GameObject _generationScreen;
        [SerializeField] private GameObject _editorScreen;
        #endregion

        #region Panels
        /// <summary>
        /// Mapped to PanelType in Awake. _mazeOptions, _rotatorOptions, _rotatorWallOptions and
        /// _pacmanDoorOptions have no public getter below; the selection methods reach the last
        /// three directly.
        /// </summary>
        [SerializeField] private GameObject _mazeOptions;
        [SerializeField] private GameObject _enemyOptions;
        [SerializeField] private GameObject _numberOptions;
        [SerializeField] private GameObject _interactableOptions;
        [SerializeField] private GameObject _spikeOptions;
        [SerializeField] private GameObject _doorOptions;
        [SerializeField] private GameObject _keyOptions;
        [SerializeField] private GameObject _portalOptions;
        [SerializeField] private GameObject _turretOptions;
        [SerializeField] private GameObject _directionOptions;
        [SerializeField] private GameObject _rotatorOptions;
        [SerializeField] private GameObject _rotatorWallOptions;
        [SerializeField] private GameObject _pickUpOptions;
        [SerializeField] private GameObject _moveBoxOptions;
        [SerializeField] private GameObject _pressurePlateBoxOptions;
        [SerializeField] private GameObject _pacmanDoorOptions;
        #endregion

        #region PopUps
        [SerializeField] private GameObject _wallPuzzleElementPopup;
        [SerializeField] private GameObject _floorPuzzleElementPopup;
        [SerializeField] private GameObject _exportSettingsPopup;
        [SerializeField] private GameObject _hintPopup;
        [SerializeField] private GameObject _messagePopup;
        /// <summary>
        /// Filled by ShowMessage just before the message pop-up is opened.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _messageText;
        #endregion

        /// <summary>
        /// Both stay null until Awake, so GoToScreen, GoToPanel or GetCurrentPanel called earlier
        /// would throw a NullReferenceException.
        /// </summary>
        private Dictionary<ScreenType, GameObject> _screens;
        private Dictionary<PanelType, GameObject> _panels;
        /// <summary>
        /// Read from Manager&lt;LevelCreationManager&gt;.Instance on every access rather than
        /// stored in a field.
        /// </summary>
        private LevelCreationManager CreationManager
        {
            get { return Manager<LevelCreationManager>.Instance; }
        }

        /// <summary>
        /// Public so other code can reach the pop-up objects. The entries are set only in Awake.
        /// </summary>
        public Dictionary<PopupType, GameObject> Popups { get; private set; }

        public ScreenType CurrentScreen { get; private set; }
        public PanelType CurrentPanel { get; private set; }
        /// <summary>
        /// None means no pop-up is open. Outside Awake, only ShowPopup and HidePopup change it.
        /// </summary>
        public PopupType CurrentPopup { get; private set; }

        /// <summary>
        /// These getters return the serialized fields, not the dictionary entries, so they work
        /// even before Awake has run.
        /// </summary>
        public GameObject EnemyOptions { get { return _enemyOptions; } }
        public GameObject NumberOptions { get { return _numberOptions; } }
        public GameObject InteractableOptions { get { return _interactableOptions; } }
        public GameObject SpikeOptions { get { return _spikeOptions; } }
        public GameObject DoorOptions { get { return _doorOptions; } }
        public GameObject KeyOptions { get { return _keyOptions; } }
        public GameObject PortalOptions { get { return _portalOptions; } }
        public GameObject TurretOptions { get { return _turretOptions; } }
        public GameObject DirectionOptions { get { return _directionOptions; } }
        public GameObject PickUpOptions { get { return _pickUpOptions; } }
        public GameObject MoveBoxOptions { get { return _moveBoxOptions; } }
        public GameObject PressurePlateBoxOptions { get { return _pressurePlateBoxOptions; } }

        private void Awake()
        {
            _screens = new Dictionary<ScreenType, GameObject>
            {
                { ScreenType.MainScreen, _mainScreen },
                { ScreenType.NewScreen, _newScreen },
                { ScreenType.ImportScreen, _importScreen },
                { ScreenType.ManualScreen, _manualScreen },
                { ScreenType.GenerationScreen, _generationScreen },
                { ScreenType.EditorScreen, _editorScreen }
            };

            _panels = new Dictionary<PanelType, GameObject>
            {
                { PanelType.MazeOptions, _mazeOptions },
                { PanelType.EnemyOptions, _enemyOptions },
                { PanelType.NumberOptions, _numberOptions },
                { PanelType.InteractableOptions, _interactableOptions },
                { PanelType.SpikeOptions, _spikeOptions },
                { PanelType.DoorOptions, _doorOptions },
                { PanelType.KeyOptions, _keyOptions },
                { PanelType.PortalOptions, _portalOptions },
                { PanelType.TurretOptions, _turretOptions },
                { PanelType.DirectionOptions, _directionOptions },
                { PanelType.RotatorOptions, _rotatorOptions },
                { PanelType.RotatorWallOptions, _rotatorWallOptions },
                { PanelType.PickUpOptions, _pickUpOptions },
                { PanelType.MoveBoxOptions, _moveBoxOptions },
                { PanelType.PressurePlateBoxOptions, _pressurePlateBoxOptions },
                { PanelType.PacmanDoorOptions, _pacmanDoorOptions }
            };

            Popups = new Dictionary<PopupType, GameObject>
            {
                { PopupType.WallPuzzleElement, _wallPuzzleElementPopup },
                { PopupType.FloorPuzzleElement, _floorPuzzleElementPopup },
                { PopupType.ExportSettings, _exportSettingsPopup },
                { PopupType.Hint, _hintPopup },
                { PopupType.Message, _messagePopup }
            };

            // The editor opens on the main screen with no panel and no pop-up.
            GoToScreen(ScreenType.MainScreen);
            // PanelType.None has no entry in _panels, so this hides every panel and activates
            // nothing.
            GoToPanel(PanelType.None);
            // Each pop-up is closed directly because HidePopup closes only the one named by
            // CurrentPopup, which is not yet meaningful here.
            foreach (var popup in Popups.Values)
            {
                SetActive(popup, false);
            }
            CurrentPopup = PopupType.None;
        }

        #region Screens and panels
        public void GoToScreen(ScreenType screen)
        {
            foreach (var pair in _screens)
            {
                // A screen is active only when its key equals the target. A ScreenType with no
                // entry therefore hides every screen, while CurrentScreen is still set to it.
                SetActive(pair.Value, pair.Key == screen);
            }
            CurrentScreen = screen;
        }

        /// <summary>
        /// Activates the panel before callers fill it, so its Awake has run by then. None hides
        /// every panel.
        /// </summary>
        public void GoToPanel(PanelType panel)
        {
            foreach (var pair in _panels)
            {
                // The target is skipped in this loop rather than switched off and on again.
                // Choosing the open panel again therefore leaves it active without toggling it.
                if (pair.Key != panel)
                {
                    SetActive(pair.Value, false);
                }
            }
            // For None or an unmapped type, nothing is shown, but CurrentPanel still takes the
            // value.
            if (_panels.TryGetValue(panel, out var target))
            {
                SetActive(target, true);
            }
            CurrentPanel = panel;
        }

        public GameObject GetCurrentPanel()
        {
            // When CurrentPanel has no entry, as with None, TryGetValue leaves panel at null, and
            // null is returned.
            _panels.TryGetValue(CurrentPanel, out var panel);
            return panel;
        }
        #endregion

        #region PopUps
        /// <summary>
        /// Only one pop-up is open at a time; a new one replaces the current one.
        /// </summary>
        public void ShowPopup(PopupType popup)
        {
            // Showing the pop-up that is already open does not hide it first.
            // ShowPopup(PopupType.None) closes the open one here, then finds no None entry to
            // show, which has the same result as HidePopup.
            if (CurrentPopup != PopupType.None && CurrentPopup != popup)
            {
                SetActive(Popups[CurrentPopup], false);
            }
            // The state is recorded even when the type has no pop-up object, so CurrentPopup can
            // name a pop-up that is not on screen.
            CurrentPopup = popup;
            if (Popups.TryGetValue(popup, out var target))
            {
                SetActive(target, true);
            }
        }

        public void HidePopup()
        {
            // With nothing open, there is no None entry, so only the state is reset to None.
            if (Popups.TryGetValue(CurrentPopup, out var popup))
            {
                SetActive(popup, false);
            }
            CurrentPopup = PopupType.None;
        }

        public void ShowMessage(string message)
        {
            // The text is set before showing the pop-up. If the message pop-up is already open, it
            // stays open and only its text changes.
            _messageText.text = message;
            ShowPopup(PopupType.Message);
        }
        #endregion

        #region Puzzle element selection
        /// <summary>
        /// Called from the floor pop-up's dropdown, or directly to place the last chosen element
        /// again (control + click). Opens the element's options panel for the current floor, or
        /// spawns elements that have no options. None (the dropdown's reset value) does nothing.
        /// </summary>
        public void SelectFloorPuzzleElement()
        {
            if (CurrentPopup == PopupType.FloorPuzzleElement)
            {
                // The option text loses its spaces so it matches an enum member name: "Pressure
                // Plate Box" becomes "PressurePlateBox". Text that names no member gives None.
                var dropdown = Popups[PopupType.FloorPuzzleElement].GetComponent<FloorElementSelectionPopUp>().FloorElementSelectionDropdown;
                CreationManager.FloorElementType = dropdown.options[dropdown.value].text.Replace(" ", "").ParseEnum(FloorElementType.None);
            }

            // When the floor pop-up is not open, the type stored by an earlier selection is used
            // again unchanged.
            var type = CreationManager.FloorElementType;
            var floor = CreationManager.CurrentFloor;
            // Returning before HidePopup leaves the selection pop-up open when nothing was chosen
            // or no floor is current.
            if (type == FloorElementType.None || floor == null)
            {
                return;
            }
            HidePopup();

            // These four types are placed at once and return early. They leave State unchanged and
            // open no panel.
            switch (type)
            {
                case FloorElementType.Spawn:
                    CreationManager.SpawnSpawn();
                    return;
                case FloorElementType.End:
                    CreationManager.SpawnEnd();
                    return;
                case FloorElementType.StopTile:
                    CreationManager.SpawnStopTile();
                    return;
                case FloorElementType.PacmanKey:
                    CreationManager.SpawnPacmanKey();
                    return;
            }

            // Set before any panel is opened. A type that matches no case below still leaves the
            // state at SetProperties, with the panels unchanged.
            CreationManager.State = State.SetProperties;
            switch (type)
            {
                case FloorElementType.Key:
                    GoToPanel(PanelType.KeyOptions);
                    _keyOptions.GetComponent<KeyOptionsPanel>().AddNewElement(floor.Id);
                    break;
                case FloorElementType.Portal:
                    // The clicked floor becomes the first of the two portals.
                    GoToPanel(PanelType.PortalOptions);
                    CreationManager.SetFirstPortal();
                    break;
                case FloorElementType.Direction:
                    GoToPanel(PanelType.DirectionOptions);
                    _directionOptions.GetComponent<DirectionOptionsPanel>().AddNewElement(floor.Id);
                    break;
                case FloorElementType.Rotator:
                    GoToPanel(PanelType.RotatorOptions);
                    _rotatorOptions.GetComponent<RotatorOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.PickUp:
                // PickUp and Battery share the pick-up panel. Only Battery changes the panel's
                // type dropdown; a plain PickUp keeps whatever value it already shows.
                case FloorElementType.Battery:
                    GoToPanel(PanelType.PickUpOptions);
                    var pickUpPanel = _pickUpOptions.GetComponent<PickUpOptionsPanel>();
                    pickUpPanel.SetTileId(floor.Id);
                    if (type == FloorElementType.Battery)
                    {
                        // A battery is a pick-up of type Battery; the dropdown follows the enum order.
                        pickUpPanel.TypeDropdown.value = (int)General.Extensions.PickUpType.Battery;
                        // Called after the dropdown value is assigned, so it follows the value
                        // just set to Battery.
                        pickUpPanel.SetType();
                    }
                    break;
                case FloorElementType.Spike:
                    GoToPanel(PanelType.SpikeOptions);
                    _spikeOptions.GetComponent<SpikeOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.Enemy:
                    GoToPanel(PanelType.EnemyOptions);
                    _enemyOptions.GetComponent<EnemyOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.Number:
                    GoToPanel(PanelType.NumberOptions);
                    _numberOptions.GetComponent<NumberOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.MoveBox:
                    GoToPanel(PanelType.MoveBoxOptions);
                    _moveBoxOptions.GetComponent<MoveBoxOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.PressurePlateBox:
                    GoToPanel(PanelType.PressurePlateBoxOptions);
                    _pressurePlateBoxOptions.GetComponent<PressurePlateBoxOptionsPanel>().SetTileId(floor.Id);
                    break;
                case FloorElementType.PacmanDoor:
                    GoToPanel(PanelType.PacmanDoorOptions);
                    _pacmanDoorOptions.GetComponent<PacmanDoorOptionsPanel>().SetTileId(floor.Id);
                    break;
            }
        }

        /// <summary>
        /// Same as SelectFloorPuzzleElement for the wall pop-up and the current wall. Buttons and
        /// switches share one panel, which reads JointElementType to tell them apart.
        /// </summary>
        public void SelectRiverPuzzleElement()
        {
            if (CurrentPopup == PopupType.WallPuzzleElement)
            {
                var dropdown = Popups[PopupType.WallPuzzleElement].GetComponent<WallElementSelectionPopUp>().WallElementSelectionDropdown;
                // Same space-stripping parse as the floor path, into JointElementType. Unmatched
                // text gives None.
                CreationManager.JointElementType = dropdown.options[dropdown.value].text.Replace(" ", "").ParseEnum(JointElementType.None);
            }

            // When the wall pop-up is not open, the type chosen last time is placed again on the
            // current wall.
            var type = CreationManager.JointElementType;
            var wall = CreationManager.CurrentWall;
            // Returning early leaves the wall pop-up open when no type is chosen or no wall is
            // current.
            if (type == JointElementType.None || wall == null)
            {
                return;
            }
            HidePopup();

            // Unlike the floor path, no wall type is spawned directly. Every type passes through
            // SetProperties before its panel opens.
            CreationManager.State = State.SetProperties;
            switch (type)
            {
                case JointElementType.Switch:
                case JointElementType.Button:
                    GoToPanel(PanelType.InteractableOptions);
                    _interactableOptions.GetComponent<InteractableOptionsPanel>().AddNewElement(wall.Id);
                    break;
                case JointElementType.Turret:
                    GoToPanel(PanelType.TurretOptions);
                    _turretOptions.GetComponent<TurretOptionsPanel>().AddNewElement(wall.Id);
                    break;
                case JointElementType.Door:
                    GoToPanel(PanelType.DoorOptions);
                    _doorOptions.GetComponent<DoorOptionsPanel>().AddNewElement(wall.Id);
                    break;
                case JointElementType.RotatorWall:
                    GoToPanel(PanelType.RotatorWallOptions);
                    _rotatorWallOptions.GetComponent<RotatorWallOptionsPanel>().SetWallId(wall.Id);
                    break;
            }
        }
        #endregion

        private static void SetActive(GameObject target, bool active)
        {
            // Skips null targets and calls that would not change activeSelf. This keeps unassigned
            // inspector fields from throwing. Because activeSelf ignores the parents, an object
            // under an inactive parent still counts as active here.
            if (target != null && target.activeSelf != active)
            {
                target.SetActive(active);
            }
        }
    }
}
