/*
 * Shows live debug data during gameplay, and only when AppSettings.IsRunningAsBeta is set. It
 * subscribes to screen changes and level starts from MenuManager and LevelManager, and to battery
 * energy changes on enable. It keeps a list of energy event names that DebugFinishEndLevelPanel
 * reads through ConstructEnergyEventsOutput. The panel hides itself when the level selection or
 * skin screen opens, and each enable clears the texts and the event list for the next level.
 */
using System.Collections.Generic;

using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util.Extensions;

using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    public class DebugGameplayPanel : Manager<DebugGameplayPanel>
    {
        [SerializeField] private Battery _battery = null;

        public TextMeshProUGUI startEnergyOutput;
        public TextMeshProUGUI currentEnergyOutput;
        public TextMeshProUGUI energyEventOutput;
        public TextMeshProUGUI numMovesOutput;
        public TextMeshProUGUI currentPlayerSkillOutput;
        public TextMeshProUGUI currentComboCounterOutput;
        /// <summary>
        /// Every event name passed to UpdateEnergyEvent since the last enable, in arrival order.
        /// </summary>
        List<string> events;

        private LevelManager levelManager;

        private void Awake()
        {
            levelManager = Manager<LevelManager>.Instance;
            events = new List<string>();
            // The screen and level-start subscriptions are made once here and never removed, so
            // they live as long as this object.
            if (AppSettings.IsRunningAsBeta)
            {
                Manager<MenuManager>.Instance.OnScreenChange += OnScreenChange;
                levelManager.OnLevelStarted += AfterLevelStarted;
            }
        }

        private void OnEnable()
        {
            if (!AppSettings.IsRunningAsBeta || _battery == null)
            {
                return;
            }

            // Removing before adding keeps exactly one battery subscription across repeated
            // enables.
            _battery.OnBatteryEnergyLevelPercentageChanged -= UpdateEnergyPercentage;
            _battery.OnBatteryEnergyLevelPercentageChanged += UpdateEnergyPercentage;
            Init();
            energyEventOutput.text = "";
            events = new List<string>();
        }

        private void OnScreenChange(ScreenInfo screen)
        {
            // When play leaves the in-game screen, the moves handler added in AfterLevelStarted is
            // removed, so the next level start adds a single fresh one.
            if (screen.Type != ScreenType.InGame && Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.OnMovesChanged -= UpdateMoves;
            }

            if (screen.Type == ScreenType.LevelSelection || screen.Type == ScreenType.EquipSkin)
            {
                Debug.Log("set false!");
                gameObject.SetActive(false);
            }
        }

        private void Init()
        {
            startEnergyOutput.text = "";
            currentEnergyOutput.text = "";
            energyEventOutput.text = "";
            numMovesOutput.text = "";
        }

        private void AfterLevelStarted()
        {
            // Despite their field names, these three texts show the level name, level number and
            // bonus number.
            numMovesOutput.text = string.Format("ID: {0}", levelManager.CurrentActiveLevel.LevelName);
            currentPlayerSkillOutput.text = string.Format("LEVEL NR: {0}", levelManager.CurrentActiveLevel.CurrentLevelNr);
            currentComboCounterOutput.text = string.Format("BONUS NR: {0}", levelManager.CurrentActiveLevel.CurrentBonusNr);
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnMovesChanged += UpdateMoves;
        }

        public void UpdateMoves(int moves)
        {
            // Moves are written to startEnergyOutput, the same text UpdateStartEnergy sets, so the
            // later of the two calls decides what is shown.
            startEnergyOutput.text = string.Format("Moves: {0}", moves);
        }

        public void UpdateStartEnergy(float energy)
        {
            startEnergyOutput.text = string.Format("Start Energy: {0}", energy.ToString());
        }

        private void UpdateEnergyPercentage(float percentage)
        {
            // Format "#.##" keeps at most two decimals and drops a leading zero, so 45.678 shows
            // as "45.68" and 0.5 as ".5".
            currentEnergyOutput.text = string.Format("Energy: {0}", percentage.ToString("#.##"));
        }

        public void UpdateEnergyEvent(string eventName, bool isPercentage, float amount)
        {
            if (!AppSettings.IsRunningAsBeta)
            {
                return;
            }

            // Cancelling the pending hide before rescheduling it keeps the latest event visible
            // for a full 5 s after it arrives.
            CancelInvoke("HideEnergyEvent");
            events.Add(eventName);
            string text;
            if (isPercentage)
            {
                text = string.Format("event: {0}, {1}%", eventName, amount);
            }
            else
            {
                text = string.Format("event: {0}, {1}", eventName, amount);
            }

            energyEventOutput.text = text;
            Invoke("HideEnergyEvent", 5f);
        }

        private void HideEnergyEvent()
        {
            energyEventOutput.text = "";
        }

        /// <summary>
        /// Returns one event name per line, each line ending with a newline; with no events it
        /// returns an empty string.
        /// </summary>
        public string ConstructEnergyEventsOutput()
        {
            string output = "";

            foreach (string evnt in events)
            {
                output += string.Format("{0}\n", evnt);
            }

            return output;
        }

    }
}
