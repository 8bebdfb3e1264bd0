/*
 * Fills a debug summary shown at the end of a level with start and finish energy, moves, time and
 * the energy events DebugGameplayPanel recorded during the level.
 */
using MazeGame.Managers;

using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    public class DebugFinishEndLevelPanel : MonoBehaviour
    {
        public TextMeshProUGUI PlayerSkillText;
        public TextMeshProUGUI FinishedEnergyText;
        public TextMeshProUGUI StartEnergyText;
        public TextMeshProUGUI EventsText;
        public TextMeshProUGUI MovesUsedText;
        public TextMeshProUGUI TimeUsedText;

        public void ShowInformation(int moves, float time, float now, float start)
        {
            StartEnergyText.text = "Start Energy:" + ((int)start).ToString();
            // The finish energy is shown as a percentage and as an absolute amount from now ×
            // start / 100; with start 80 and now 50 it reads "Finish Energy:50% (40)", both values
            // truncated to whole numbers.
            FinishedEnergyText.text = "Finish Energy:" + string.Format("{0} ({1})", ((int)now).ToString() + "%", (int)((now * start) / 100f));
            PlayerSkillText.text = "PlayerSkill: Not used";
            EventsText.text = "Events" + "\n" + Manager<DebugGameplayPanel>.Instance.ConstructEnergyEventsOutput();
            MovesUsedText.text = "Moves: " + moves.ToString();
            TimeUsedText.text = "Time: " + time.ToString("F2") + " sec";
        }

    }
}
