/*
 * Collects damage, speed, looping and a path of floor tiles for an enemy, then spawns a new enemy
 * or writes into an existing one's EnemySettings. ToggleSetPath switches LevelCreationManager
 * between State.SetPath and State.None. Entering path mode clears the old selection and starts the
 * path with the current floor. Leaving it turns the floors list into a path string stored in
 * Data.Ns. Confirm and Save do nothing while path mode is on, so the path must be confirmed first.
 * Unlike the other option panels, this panel does not clear Data after an exit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
    public class EnemyOptionsPanel : MonoBehaviour
    {
        public TextMeshProUGUI TileIdText;
        public TextMeshProUGUI PathButtonText;
        public Toggle IsLoopingToggle;
        public TMP_InputField SpeedInput;
        public TMP_InputField DamageInput;
        public Button ConfirmButton;

        /// <summary>
        /// The path tiles in order, with the current floor first. The list is public, and each
        /// listed floor stays selected until ResetPath deselects it.
        /// </summary>
        public List<FloorSettings> floors;

        private LevelCreationManager levelCreationManager;
        private PanelManager panelManager;

        // Enemy data
        private EnemyData Data;

        // Reference to enemy
        private EnemySettings enemy;

        private void Awake()
        {
            Data = new EnemyData();
            // The managers are resolved in Awake here, earlier than in the other panels.
            levelCreationManager = Manager<LevelCreationManager>.Instance;
            panelManager = Manager<PanelManager>.Instance;
            // Only the first data starts with looping on; SetTileId replaces Data and then reads
            // the toggle.
            Data.IsLooping = true;
        }

        private void Start()
        {
            floors = new List<FloorSettings>();
        }

        public void SetTileId(string id)
        {
            TileIdText.text = id;
            // Fresh data for every new enemy, as the inputs show it, so the path of a previous or
            // edited enemy never leaks into this one.
            Data = new EnemyData();
            SetDamage();
            SetEnemySpeed();
            SetLoop();

            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() =>
            {
                Confirm();
            });
        }

        public void SetDamage()
        {
            // A failed parse leaves 0, so an empty or non-numeric field gives zero damage. Parsing
            // follows the current culture.
            float.TryParse(DamageInput.text, out var damage);

            Data.Damage = damage;
        }

        public void SetEnemySpeed()
        {
            float.TryParse(SpeedInput.text, out var speed);

            Data.MovementSpeed = speed;
        }

        public void SetLoop()
        {
            Data.IsLooping = IsLoopingToggle.isOn;
        }

        public void ToggleSetPath()
        {
            if (levelCreationManager.State == State.SetPath)
            {
                // Get out of path setting mode
                levelCreationManager.State = State.None;

                PathButtonText.text = "Set Path";

                // The path string must be built before ResetPath empties the list.
                ConfirmPath();

                ResetPath();
            }
            else
            {
                // Set path
                levelCreationManager.State = State.SetPath;

                PathButtonText.text = "Confirm Path";

                ResetPath();
                // The path always starts at the floor that is current when path mode begins.
                floors.Add(levelCreationManager.CurrentFloor);

                // Make current floor turn on
                levelCreationManager.CurrentFloor.Select();
            }
        }

        public void ResetPath()
        {
            foreach (FloorSettings floor in floors)
            {
                floor.DeSelect();
            }
            floors = new List<FloorSettings>();
        }

        public void Save()
        {
            // Only save if the confirm button has been clicked
            if (levelCreationManager.State == State.SetPath)
            {
                // Returns while a path is being set, so path mode has to be ended first.
                return;
            }

            panelManager.GoToPanel(PanelType.MazeOptions);
            levelCreationManager.State = State.None;

            Data.TId = TileIdText.text;
            // enemy is only set by EditExistingElement, so Save always writes into the enemy
            // opened last.
            enemy.Data = Data;
        }

        public void EditExistingElement(EnemyData data, EnemySettings settings)
        {
            TileIdText.text = data.TId;
            Data = data;
            enemy = settings;
            // Set Path starts from CurrentFloor, so it becomes the enemy's own tile.
            levelCreationManager.CurrentFloor = FindObjectsOfType<FloorSettings>().First(floor => floor.Id == data.TId);

            IsLoopingToggle.isOn = data.IsLooping;
            // Formatted in the current culture, which matches the culture that SetDamage and
            // SetEnemySpeed parse with.
            DamageInput.text = data.Damage.ToString();
            SpeedInput.text = data.MovementSpeed.ToString();
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() =>
            {
                Save();
            });
        }

        public void ConfirmPath()
        {
            var builder = new StringBuilder();

            for (var i = 0; i < floors.Count; i++)
            {
                // Each tile becomes "column,row", with "-" between tiles; tiles at (2,3) then
                // (2,4) give "2,3-2,4", and an empty list gives "".
                var append = i < (floors.Count - 1)
                    ? $"{floors[i].Column.ToString()},{floors[i].Row.ToString()}-"
                    : $"{floors[i].Column.ToString()},{floors[i].Row.ToString()}";

                builder.Append(append);
            }

            Data.Ns = builder.ToString();
            Debug.Log("Set path of Enemy: " + Data.Ns);
        }

        public void Confirm()
        {
            // Only save if the confirm button has been clicked
            if (levelCreationManager.State == State.SetPath)
            {
                return;
            }

            panelManager.GoToPanel(PanelType.MazeOptions);
            levelCreationManager.State = State.None;

            Data.TId = TileIdText.text;

            // Data is passed on without being replaced, so it is still the same object when the
            // next callback writes to it.
            levelCreationManager.SpawnEnemy(Data);
        }

        public void Cancel()
        {
            // Deselects any tiles still marked from an unfinished path before leaving.
            ResetPath();
            levelCreationManager.State = State.None;
            panelManager.GoToPanel(PanelType.MazeOptions);
        }
    }
}
