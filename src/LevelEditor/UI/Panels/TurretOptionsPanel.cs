/*
 * Edits turret settings for a wall element through a side dropdown, three numeric fields and an on
 * toggle, all held in one TurretData. AddNewElement starts from default values and wires the
 * confirm button to Confirm, which spawns a turret through LevelCreationManager.
 * EditExistingElement works directly on the TurretData it is given and wires the button to Save.
 * Every closing path resets the creation state, returns to the maze options panel and drops the
 * reference to data.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Core.LevelObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LevelEditor.Managers;
using General.Extensions;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
    public class TurretOptionsPanel : MonoBehaviour
    {
        /// <summary>
        /// These are the defaults for new turrets. Damage has no input field here, so every turret
        /// added through this panel gets 25.
        /// </summary>
        private const float DEFAULT_BULLET_DAMAGE = 25;
        private const float DEFAULT_BULLET_SPEED = 1;
        private const float DEFAULT_FIRE_RATE = 1.5f;
        private const float DEFAULT_START_OFFSET = 0;

        public TextMeshProUGUI WallIdText;
        public TMP_Dropdown SideOptions;
        public TMP_InputField FireRateText;
        public TMP_InputField BulletSpeedText;
        public TMP_InputField StartOffsetText;
        public Toggle IsOnToggle;
        public Button ConfirmButton;
        private TurretData data;
        private TurretSettings turret;

        private void RestoreDataAndValuesToDefault()
        {
            data = new TurretData()
            {
                BS = DEFAULT_BULLET_SPEED,
                Damage = DEFAULT_BULLET_DAMAGE,
                FR = DEFAULT_FIRE_RATE,
                IsOn = true,
                Side = WallElementSide.None,
                StartOffset = DEFAULT_START_OFFSET
            };

            SetUiFieldsBasedOnData(data);
        }

        public void SetSide()
        {
            string text = SideOptions.options[SideOptions.value].text;

            // Only these two labels change Side; any other label leaves the previous value in
            // place.
            if(text == "Right / Down")
            {
                data.Side = WallElementSide.Right;
            }
            else if(text == "Left / Top")
            {
                data.Side = WallElementSide.Left;
            }
        }

        public void SetIsOn()
        {
            data.IsOn = IsOnToggle.isOn;
        }

        public void SetFireRate()
        {
            // Text that fails to parse stores 0.
            float.TryParse(FireRateText.text, out float result);
            data.FR = result;
        }

        public void SetBulletSpeed()
        {
            float.TryParse(BulletSpeedText.text, out float result);
            data.BS = result;
        }
        
        public void SetStartOffset()
        {
            float.TryParse(StartOffsetText.text, out float result);
            data.StartOffset = result;
        }

        private void SetWallId(string id)
        {
            data.WId = id;
            WallIdText.text = id;
        }

        private void SetUiFieldsBasedOnData(TurretData savedData)
        {
            WallIdText.text = savedData.WId;
            // The dropdown index is taken from the enum value, so option order must follow
            // WallElementSide.
            SideOptions.value = (int)savedData.Side;
            FireRateText.text = savedData.FR.ToString();
            BulletSpeedText.text = savedData.BS.ToString();
            StartOffsetText.text = savedData.StartOffset.ToString();
            IsOnToggle.isOn = savedData.IsOn;
        }

        public void AddNewElement(string id)
        {
            // The side can be chosen only for a new turret; editing hides the dropdown.
            SideOptions.gameObject.SetActive(true);

            RestoreDataAndValuesToDefault();
            SetWallId(id);
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() => Confirm());
        }

        public void EditExistingElement(TurretData data)
        {
            SideOptions.gameObject.SetActive(false);

            // The panel keeps the caller's object, so each Set method changes that TurretData in
            // place and Save has nothing to copy back.
            this.data = data;
            SetUiFieldsBasedOnData(data);
            SetWallId(data.WId);
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() => Save());
        }

        public void Save()
        {
            Manager<LevelCreationManager>.Instance.State = Util.Extensions.State.None;
            Manager<PanelManager>.Instance.GoToPanel(Util.Extensions.PanelType.MazeOptions);
            // Once data is null, the Set methods need a fresh AddNewElement or EditExistingElement
            // call before data exists again.
            data = null;
        }

        public void Cancel()
        {
            Manager<LevelCreationManager>.Instance.State = Util.Extensions.State.None;
            Manager<PanelManager>.Instance.GoToPanel(Util.Extensions.PanelType.MazeOptions);
            data = null;
        }

        public void Confirm()
        {
            Manager<LevelCreationManager>.Instance.State = Util.Extensions.State.None;

            Manager<PanelManager>.Instance.GoToPanel(Util.Extensions.PanelType.MazeOptions);
            // The wall id is read back from the label that SetWallId filled.
            data.WId = WallIdText.text;
            Manager<LevelCreationManager>.Instance.SpawnTurret(data);
            data = null;
        }
    }
}
