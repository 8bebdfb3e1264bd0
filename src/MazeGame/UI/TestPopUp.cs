/*
 * Popup for choosing a test world and level by name, either starting a single level directly or
 * opening the level list for a world. On enable, each input field is pre-filled with the last
 * saved world or edited level from PlayerSettingsManager, and that value is pushed into
 * LevelManager immediately. Edits are only copied into the private name fields when SetLevelName
 * or SetWorldName is called. Play and ShowWorldLevels use those stored names, and all three
 * actions close every popup afterwards.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    public class TestPopUp : MonoBehaviour
    {
        /// <summary>
        /// Level name used by Play; it is taken from the input field on enable and whenever
        /// SetLevelName runs.
        /// </summary>
        private string _levelName;

        /// <summary>
        /// World name used by ShowWorldLevels; it is taken from the input field on enable and
        /// whenever SetWorldName runs.
        /// </summary>
        private string _worldName;

        public TMP_InputField levelInput;
        public TMP_InputField worldInput;

        private void OnEnable()
        {
            // Either input field may be left unassigned; each is prefilled only when present, so
            // the popup can run with just one of them.
            if (worldInput != null)
            {
                worldInput.text = Manager<PlayerSettingsManager>.Instance.GetSetting(PlayerSettingsManager.StrSetting.Test_lastWorldTested);
                _worldName = worldInput.text;
                Manager<LevelManager>.Instance.SetTestWorld(worldInput.text);
            }

            if (levelInput != null)
            {
                // The level field is prefilled from the level editor's last edited level, not from
                // a separate test setting.
                levelInput.text = Manager<PlayerSettingsManager>.Instance.GetSetting(PlayerSettingsManager.StrSetting.LevelEditor_lastLevelEditted);
                _levelName = levelInput.text;
                Manager<LevelManager>.Instance.SetTestLevel(levelInput.text);
            }
            
        }

        public void SetLevelName()
        {
            _levelName = levelInput.text;
        }

        public void SetWorldName()
        {
            _worldName = worldInput.text;
        }
        
        public void Play()
        {
            // Uses the stored name, so text typed after the last SetLevelName call is not used.
            Manager<LevelManager>.Instance.SetTestLevel(_levelName);
            Manager<LevelManager>.Instance.StartTestLevel();
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        public void ShowWorldLevels()
        {
            Manager<LevelManager>.Instance.SetTestWorld(_worldName);
            // The world is set first because TestLevelSelectionScreen reads CurrentTestWorldName
            // in its OnEnable to build its buttons.
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.TestLevelSelection);
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        public void Cancel()
        {
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
        }
    }
}
