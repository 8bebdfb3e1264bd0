/*
 * Builds a grid of numbered buttons, one per level asset found for the currently selected test
 * world, and starts that level when a button is pressed. Every time the screen is enabled, the
 * existing buttons are destroyed and the list is rebuilt, so it always reflects
 * LevelManager.CurrentTestWorldName at that moment. Selecting a level hands its name to
 * LevelManager and starts it; a separate button opens the shop screen.
 */
using General.Util;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using General.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class TestLevelSelectionScreen : ScreenBase
    {
        [SerializeField] private TextMeshProUGUI _txtTitle;
        [SerializeField] private Transform _contentGridTransform;
        [SerializeField] private Button _levelButtonPrefab;

        private void OnEnable()
        {
            // Clearing before loading keeps buttons from piling up each time the screen is shown
            // again.
            DestroyAllLevelButtons();
            LoadLevelButtons();
        }

        private void DestroyAllLevelButtons()
        {
            // The loop relies on childCount shrinking each pass. Without the SetParent(null)
            // below, a destroyed child would stay attached until the end of the frame and this
            // loop would never end.
            while (_contentGridTransform.childCount > 0)
            {
                Transform toDestroy = _contentGridTransform.GetChild(0);
                toDestroy.SetParent(null); //set the direct parent to nothing, because otherwise destroy is delayed
                Destroy(toDestroy.gameObject);
            }
        }

        #region Buttons

        public void BtnUpgradeOpenShop()
        {
            OpenBoosterShop();
        }

        public void BtnLevelSelectLevel(string currentLevelName)
        {
            SelectLevel(currentLevelName);
        }

        #endregion

        #region Loading Level Buttons

        public void LoadLevelButtons()
        {
            // Loads every asset under Resources/TestLevels/<current test world> and keeps only the
            // asset names; those names are what SetTestLevel receives later.
            List<string> levelNames = Resources.LoadAll($"TestLevels/{Manager<LevelManager>.Instance.CurrentTestWorldName}").ToList().Select(s => s.name).ToList();
            // Names are put through Utility.CustomSort so that the button order decides which
            // level gets which number.
            levelNames = Utility.CustomSort(levelNames).ToList();

            for (var i = 0; i < levelNames.Count(); i++)
            {
                var curName = levelNames[i];

                // Each button is a fresh copy of the prefab. SetParent with worldPositionStays
                // false lets the grid layout place it instead of keeping the prefab's world
                // position.
                var btnClone = Instantiate(_levelButtonPrefab);
                
                btnClone.transform.SetParent(_contentGridTransform, false);

                // The label is the 1-based position in the sorted list, not the level name, so the
                // first sorted level shows "1".
                btnClone.gameObject.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = (i + 1).ToString();

                // curName is declared inside the loop body, so each listener captures its own
                // level name rather than the last one.
                btnClone.onClick.AddListener(delegate { BtnLevelSelectLevel(curName); });
            }
        }

        #endregion

        #region Level Selecton

        private void SelectLevel(string currentLevel)
        {
            // The test level must be set before StartTestLevel, which starts whichever test level
            // is currently set.
            Manager<LevelManager>.Instance.SetTestLevel(currentLevel);
            Manager<LevelManager>.Instance.StartTestLevel();
        }

        #endregion

        private void OpenBoosterShop()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.Shop);
        }
    }
}
