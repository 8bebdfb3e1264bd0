/*
 * Base of every test class: its constructor finds the repository root and makes it the current
 * directory, points MAZE_DATA_DIR at a fresh temporary folder, clears MAZE_APP_VERSION and resets
 * the player loop, and Dispose resets the loop again and deletes that folder. The helpers read the
 * current screen, pop-ups, coins and active level from the static managers, and ReturningUser
 * writes user data before a test boots. Parallel runs are turned off for the assembly, because the
 * tests share environment variables, the current directory and static state.
 */
using System;
using System.IO;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using Player;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test starts on a fresh engine with its own player data folder, from the repo root (where Assets/Resources is).
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance gets a folder
        /// of its own.
        /// </summary>
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "maze-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            string dir = AppContext.BaseDirectory;
            // Climbs one folder at a time from the build output; at the drive root
            // GetDirectoryName gives null and Path.Combine then throws ArgumentNullException.
            while (!Directory.Exists(Path.Combine(dir, "src")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Directory.SetCurrentDirectory(dir);
            Environment.SetEnvironmentVariable("MAZE_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("MAZE_APP_VERSION", null);
            AppSettings.SetCurrentBundleVersionCode();
            // Reset after the environment is set, so the new engine picks up this test's data
            // folder and version.
            PlayerLoop.Reset();
        }

        // Types the lines into the Player, as a user would.
        protected static void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }

        protected static MenuManager Menu => Manager<MenuManager>.Instance;

        protected static ScreenType Screen => Menu.GetCurrentScreenInfo().Type;

        protected static bool Shows(PopUpType popUp) => Menu.GetPopUp(popUp).activeInHierarchy;

        protected static int Coins => UserDataManager.RocoinAmount;

        protected static ActiveLevel Level => Manager<LevelManager>.Instance.CurrentActiveLevel;

        // A user who has accepted the policy and finished the first-time tutorial.
        protected static void ReturningUser(int maximumUnlockedLevel = 1)
        {
            UserDataManager.AcceptedPolicy = 1;
            UserDataManager.CurrentTutorialState = (int)TutorialManager.TutorialProgressionState.Completed;
            UserDataManager.CurrentTutorialType = (int)TutorialManager.TutorialType.None;
            UserDataManager.MaximumUnlockedLevel = maximumUnlockedLevel;
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            if (Directory.Exists(DataDir))
            {
                Directory.Delete(DataDir, true);
            }
        }
    }
}
