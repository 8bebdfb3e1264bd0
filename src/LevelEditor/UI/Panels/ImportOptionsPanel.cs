/*
 * Lets the user pick a level by name and load it into the editor. On enable, the input is filled
 * with the last edited level name from the player settings, that name is passed to
 * LevelCreationManager.Filename, and LevelSettings is replaced with a new object. EnterFilename
 * copies later typing into both the filename and the level name label. Load switches to the editor
 * screen and the MazeOptions panel, deletes the current maze, then loads the named one.
 */
using LevelEditor.Managers;
using LevelEditor.Util.Extensions;
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.Panels
{
    public class ImportOptionsPanel : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField NameInput;

        private LevelCreationManager levelCreationManager;

        private void Start()
        {
            // Only EnterFilename uses this field; OnEnable and Load look up the manager each time
            // they run.
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        private void OnEnable()
        {
            var lastLevelEditted = MazeGame.Managers.Manager<MazeGame.Managers.PlayerSettingsManager>.Instance.GetSetting(MazeGame.Managers.PlayerSettingsManager.StrSetting.LevelEditor_lastLevelEditted);

            this.NameInput.text = lastLevelEditted;
            Manager<LevelCreationManager>.Instance.Filename = this.NameInput.text;
            Manager<LevelCreationManager>.Instance.LevelSettings = new Core.LevelObjects.LevelSettings();
        }

        public void EnterFilename()
        {
            levelCreationManager.LevelName.text = NameInput.text;
            levelCreationManager.Filename = NameInput.text;
        }

        public void Load()
        {
            Manager<PanelManager>.Instance.GoToScreen(ScreenType.EditorScreen);
            Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);

            // The current maze is deleted before loading, so objects from both levels do not end
            // up in the scene together.
            Manager<LevelCreationManager>.Instance.DeleteMaze();
            Manager<LevelCreationManager>.Instance.LoadMaze();
        }
    }
}
