/*
 * Collects move-count limits, the designer and a full-screen flag before a level is saved.
 * OnEnable shows or hides the new-filename input according to HasNewName, so HasNewName must be
 * set before the pop-up is enabled. SetVariables fills the move fields from EnergyData and the
 * other widgets from the current LevelSettings. The input callbacks either parse into private
 * fields or write straight into LevelSettings. Confirm hides the pop-up, passes the three move
 * values to SetEnergyAmount, then saves the level under either the new name or the current one.
 */
using General.Extensions;
using General.Util;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI.PopUps
{
    public class ExportSettingsPopUp : MonoBehaviour
    {
        //UI Settings
        [SerializeField] private TMP_InputField _inpTotalMoves;
        [SerializeField] private TMP_InputField _inp3StarMoves;
        [SerializeField] private TMP_InputField _inp2StarMoves;
        [SerializeField] private TMP_InputField _inpNewFilename;
        [SerializeField] private TMP_Dropdown _inpDesigner;
        [SerializeField] private Toggle _inpFullScreen;
        [SerializeField] private GameObject _goOptionalInputPanel;

        /// <summary>
        /// Read only in OnEnable and Confirm; it chooses between SaveMazeAs and SaveMaze.
        /// </summary>
        public bool HasNewName { get; set; }

        //All the data before being exported
        private int _totalMoves;
        /// <summary>
        /// The star thresholds are kept as floats, while the total is an int.
        /// </summary>
        private float _3StarMoves;
        private float _2StarMoves;
        private string _newFileName;
        
        public TMP_Dropdown InputOverwriteFileOrInsert;
        
        private void OnEnable()
        {
            if (HasNewName)
            {
                _goOptionalInputPanel.SetActive(true); //Sets the new filename for exporting.
                // Clears the new name, so a name typed the last time the pop-up was open is not
                // reused.
                _inpNewFilename.text = "";
                _newFileName = "";
            }
            else
            {
                _goOptionalInputPanel.SetActive(false);
            }
        }

        //Inputfield action methods
        public void SetNewFileName()
        {
            _newFileName = _inpNewFilename.text;
        }

        public void SetDesigner()
        {
            // The designer is parsed from the option text, with Designer.None as the default.
            Manager<LevelCreationManager>.Instance.LevelSettings.Designer =
                Utility.ParseEnum(_inpDesigner.options[_inpDesigner.value].text, Designer.None);
        }

        public void ResetValues()
        {
            Manager<LevelCreationManager>.Instance.ResetEnergyAmount();
            // The flag is written into LevelSettings by calling SetIsFullScreen; setting the
            // toggle here is not relied on to do that.
            _inpFullScreen.isOn = true;
            SetIsFullScreen();
        }

        public void SetIsFullScreen()
        {
            Manager<LevelCreationManager>.Instance.LevelSettings.IsForcedFullScreen = _inpFullScreen.isOn;
        }
        
        public void SetVariables(EnergyData data)
        {
            _inpTotalMoves.text = data.Total.ToString();
            _totalMoves = data.Total;
            _inp3StarMoves.text = data.Three.ToString();
            _3StarMoves = data.Three;
            _inp2StarMoves.text = data.Two.ToString();
            _2StarMoves = data.Two;
            
            _inpFullScreen.isOn = Manager<LevelCreationManager>.Instance.LevelSettings.IsForcedFullScreen;
            // The dropdown index comes from the enum value, so the option order must follow
            // Designer's numbering.
            _inpDesigner.value = (int) Manager<LevelCreationManager>.Instance.LevelSettings.Designer;
        }

        public void SetTotalMoves()
        {
            // A failed parse gives 0 moves.
            int.TryParse(_inpTotalMoves.text, out var number);
            _totalMoves = number;
        }

        public void Set3StarMoves()
        {
            float.TryParse(_inp3StarMoves.text, out var number);
            _3StarMoves = number;
        }

        public void Set2StarMoves()
        {
            float.TryParse(_inp2StarMoves.text, out var number);
            _2StarMoves = number;
        }

        //Button action methods
        public void Confirm()
        {
            Manager<PanelManager>.Instance.HidePopup();
            Manager<LevelCreationManager>.Instance.SetEnergyAmount(_totalMoves, _3StarMoves, _2StarMoves);

            if (HasNewName)
            {
                // If the name field was never edited, _newFileName is still the empty string set
                // in OnEnable.
                Manager<LevelCreationManager>.Instance.SaveMazeAs(_newFileName);
            }
            else
            {
                Manager<LevelCreationManager>.Instance.SaveMaze();
            }
        }
    }
}
