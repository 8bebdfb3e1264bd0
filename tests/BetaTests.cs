/*
 * Drives a booted game by typing Player commands (tap, swipe, type, wait) and checks the screen,
 * the active level and saved user data, covering the test world, auto-play, unlock-all and
 * reset-progress tools. Each test calls Start first; it sets the app version, stores a returning
 * user and boots, so the menu holds the beta tools or not according to that version. Test levels
 * are named world-number, such as "1-2", while scenario levels are named "level1", "level2".
 */
using System;
using General.Util;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using Player;
using Xunit;

namespace Tests
{
    // Beta tools and test levels, auto-play; beta comes from the version the user starts with.
    public class BetaTests : GameTest
    {
        /// <summary>
        /// The version variable is set before SetCurrentBundleVersionCode runs, as GameTest's
        /// constructor does with null, and the user data is stored before Boot.Start so it is in
        /// place when the game starts.
        /// </summary>
        static void Start(string version = "1.1")
        {
            Environment.SetEnvironmentVariable("MAZE_APP_VERSION", version);
            AppSettings.SetCurrentBundleVersionCode();
            ReturningUser();
            Boot.Start();
            Type("wait 3");
        }

        [Fact]
        public void TheTestWorldListsItsLevelsAndPlaysThemInTurn()
        {
            Start();
            Type("tap BtnTestWorld", "type InputWorld 1", "tap BtnShowWorldLevels");
            Assert.Equal(ScreenType.TestLevelSelection, Screen);

            // The debug panel's moves field shows the test level's id while a test level plays.
            Type("tap TestLevel1", "swipe right");
            Assert.Equal("1-1", Level.LevelName);
            Assert.Equal("ID: 1-1", Manager<LevelManager>.Instance.DebugPanel.numMovesOutput.text);

            // Completing through the menu moves on to the next test level, "1-1" to "1-2".
            Type("tap BtnTopLeftMenu", "tap BtnCompleteLevel", "wait 3");
            Assert.Equal("1-2", Level.LevelName);

            Type("swipe right", "tap BtnTopLeftMenu", "tap BtnFailCurrentLevel");
            Assert.Equal(ScreenType.LevelFailed, Screen);
        }

        [Fact]
        public void AutoPlayStartsTheScenarioLevelsInTurn()
        {
            Start();
            Type("tap BtnStartRecordingMode", "tap Btn2Stars", "tap BtnStartAutoPlay");
            Assert.Equal("level1", Level.LevelName);
            Assert.Equal(ActiveLevel.LevelPlayMode.AutoPlay2Stars, Level.CurrentPlayMode);

            Type("swipe right", "tap BtnTopLeftMenu", "tap BtnCompleteLevel", "wait 3");
            Assert.Equal("level2", Level.LevelName);
            Assert.Equal(ActiveLevel.LevelPlayMode.AutoPlay2Stars, Level.CurrentPlayMode);
        }

        [Fact]
        public void UnlockAllOpensEveryLevelAndResetProgressClearsThePlayerData()
        {
            Start();
            Type("tap BtnTopLeftMenu", "tap BtnUnlockAllLevels", "tap BtnClose", "tap Level12");
            Assert.True(Shows(PopUpType.StartLevel));

            Type("tap BtnClose", "tap BtnTopLeftMenu", "tap BtnResetProgress");
            Assert.Equal(1, UserDataManager.MaximumUnlockedLevel);
            Assert.Equal(0, Manager<StarManager>.Instance.GetAllReceivedStars());
        }

        [Fact]
        public void TheMapShownAgainAfterResetProgressIsTheMapOfANewStart()
        {
            Start();
            // Counted on the first map so it can be compared with the map built again after the
            // reset.
            int dividers = UnityEngine.Object.FindObjectsOfType<LevelSelectionRegionDivider>().Length;
            Type("tap BtnTopLeftMenu", "tap BtnResetProgress", "tap BtnClose");
            Type("tap BtnTestWorld", "type InputWorld 1", "tap BtnShowWorldLevels", "tap BtnTopLeftBack", "tap Level1");
            Assert.True(Shows(PopUpType.StartLevel));
            Assert.Equal(dividers, UnityEngine.Object.FindObjectsOfType<LevelSelectionRegionDivider>().Length);
        }

        [Theory]
        [InlineData("1.1", true)]
        [InlineData("1.0", false)]
        public void TheBetaToolsShowOnlyForAnOddVersionCode(string version, bool beta)
        {
            Start(version);
            Type("tap BtnTestWorld");
            Assert.Equal(beta, Shows(PopUpType.TestWorld));
        }

        [Fact]
        public void TestLevelsFollowTheirNumbers()
        {
            // A numeric order: ordinal string sorting would put "1-10" before "1-2".
            Assert.Equal(new[] { "1-1", "1-2", "1-10" }, Utility.CustomSort(new[] { "1-10", "1-2", "1-1" }));
        }
    }
}
