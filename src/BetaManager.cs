/*
 * Handles beta-only menu actions. A button event marks ads as bought, hides the banner and the
 * beta menu, deletes saved level settings, and opens the automatic level test popup. A separate
 * path ends the current level and loads the level editor scene additively.
 */
using System.Collections;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using MazeGame.Util;

#pragma warning disable 618

public class BetaManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _BetaIndexMenu;

    void Start()
    {
    }

    #region Public Button Events
    public void StartRecordingMode()
    {
        // Make sure that we do not spam ads during a test run ;D
        Manager<EconomyManager>.Instance.SetNoAdsBought();
        Manager<AdvertisingManager>.Instance.ShowBannerPanel(false);

        _BetaIndexMenu.SetActive(false);
        UserDataManager.DeleteAllLevelRelatedSettings();
        Manager<MenuManager>.Instance.ShowAutoLevelTestPopup();
    }
    #endregion


    void OpenLevelEditor()
    {
        // The active level's name goes into the static cross-scene holder before EndLevel runs;
        // with no active level the holder is set to null.
        if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
        {
            CrossSceneLevelData.LevelToEdit = Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName;
        } else
        {
            CrossSceneLevelData.LevelToEdit = null;
        }

        Manager<LevelManager>.Instance.EndLevel(MazeGame.Util.Extensions.ResultLevelEnded.Quit);


        // Open Level Editor
        StartCoroutine(LoadLevelEditor());
    }

    private IEnumerator LoadLevelEditor()
    {
        yield return SceneManager.LoadSceneAsync("LevelEditor", LoadSceneMode.Additive);
        // This runs only after the async load has completed, because SetActiveScene requires the
        // scene to be loaded.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("LevelEditor"));
    }
}
