/*
 * Collects spike settings from input fields and dropdowns into a SpikeData, either for a new spike
 * on a tile or for an existing spike. SetTileId starts the add path and points the confirm button
 * at Confirm, which spawns the spike through LevelCreationManager. EditExistingElement loads saved
 * data into the UI and points the button at Save, which writes the data back to the SpikeSettings.
 * Each Set method copies one UI value into Data, and every closing path resets the creation state
 * and returns to the maze options panel.
 */
using General.Extensions;
using General.Util;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
    public class SpikeOptionsPanel : MonoBehaviour
    {
        public TextMeshProUGUI TileIdText;
        public TMP_InputField TimerFriendlyInput;
        public TMP_InputField TimerDeadlyInput;
        public TMP_InputField DamageInput;
        public TMP_Dropdown StateDropDown;
        public TMP_Dropdown ControllerDropDown;
        public Button ConfirmButton;
        public GameObject TimeInputPanel;
        public GameObject ToggleInputPanel;
        private LevelCreationManager levelCreationManager;
        private PanelManager panelManager;
        private SpikeSettings spike;
        private SpikeData Data;

        private void Awake()
        {
            Data = new SpikeData();
        }

        private void Start()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
            panelManager = Manager<PanelManager>.Instance;
        }

        public void SetDamage()
        {
            // Empty or unparseable text leaves result at 0, so an entry such as "abc" stores 0
            // damage.
            float.TryParse(DamageInput.text, out float result);
            Data.Damage = result;
        }

        public void SetTileId(string id)
        {
            TileIdText.text = id;
            Data = new SpikeData
            {
                Damage = 0f,
                TId = id,
                Controller = SpikeController.None,
                StartState = "SpikeIn",
                TF = 0f,
                TD = 0f
            };
            // The defaults above are overwritten at once by these setters, which read whatever the
            // fields and dropdowns currently show, so values left in the UI from a previous spike
            // carry over.
            SetDamage();
            SetTimerDeadly();
            SetTimerFriendly();
            SetStartState();
            SetController();
            // Clearing the listeners first keeps a Save listener from an earlier edit from firing
            // as well.
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() => Confirm());
        }

        public void SetTimerFriendly()
        {
            float.TryParse(TimerFriendlyInput.text, out float result);
            Data.TF = result;
        }

        public void SetTimerDeadly()
        { 
            float.TryParse(TimerDeadlyInput.text, out float result);
            Data.TD = result;
        }

        public void SetStartState()
        {
            Data.StartState = StateDropDown.options[StateDropDown.value].text;
        }

        public void SetController()
        { 
            // A label that does not parse as a SpikeController falls back to None.
            Data.Controller = Utility.ParseEnum(ControllerDropDown.options[ControllerDropDown.value].text,SpikeController.None);

            // Both panels are hidden first. Time then shows both the timer and the toggle inputs,
            // Interactable shows only the toggle input, and None shows neither.
            TimeInputPanel.SetActive(false);
            ToggleInputPanel.SetActive(false);
            switch ( Data.Controller )
            {
                case SpikeController.None:
                    break;
                case SpikeController.Time:
                    TimeInputPanel.SetActive(true);
                    ToggleInputPanel.SetActive(true);
                    break;
                case SpikeController.Interactable:
                    TimeInputPanel.SetActive(false);   
                    ToggleInputPanel.SetActive(true);

                    break;
            }
        }

        public void EditExistingElement(SpikeData data, SpikeSettings settings)
        {
            TileIdText.text = data.TId;
            Data = data;
            spike = settings;
            // The dropdown index is taken straight from the enum value, here and for the start
            // state, so option order must follow each enum.
            ControllerDropDown.value = (int)data.Controller;
            Debug.Log(ControllerDropDown.value);
            DamageInput.text = data.Damage.ToString();
            StateDropDown.value = (int)Utility.ParseEnum(data.StartState, SpikeState.None);
            TimerFriendlyInput.text = data.TF.ToString();
            TimerDeadlyInput.text = data.TD.ToString();
            // Brings the visible input panels in line with the loaded controller.
            SetController();
            Debug.Log("edit");
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() => Save());
        }

        public void Save()
        {
            spike.Data = Data;
            spike.SetStartState(Data.StartState);
            levelCreationManager.State = Util.Extensions.State.None;
            panelManager.GoToPanel(Util.Extensions.PanelType.MazeOptions);
        }

        public void Cancel()
        {
            levelCreationManager.State = Util.Extensions.State.None;
            panelManager.GoToPanel(Util.Extensions.PanelType.MazeOptions);
        }

        public void Confirm()
        {
            levelCreationManager.State = Util.Extensions.State.None;

            panelManager.GoToPanel(Util.Extensions.PanelType.MazeOptions);
            // TId is read back from the label, which both SetTileId and EditExistingElement set.
            Data.TId = TileIdText.text;
            levelCreationManager.SpawnSpike(Data);

        }
    }
}
