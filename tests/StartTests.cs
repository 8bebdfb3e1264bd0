/*
 * Checks the first-run flow and the level map by booting the game, feeding scripted commands
 * through Type, and asserting on the screen, open popups, current level name, coins and stored
 * user data. Tests that need an existing player call ReturningUser and seed UserDataManager values
 * before Boot.Start. A second start is simulated by resetting the player loop and booting again,
 * so stored progress carries over.
 */
using System.Collections.Generic;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using Player;
using Xunit;

namespace Tests
{
    // Start, first-time tutorial, level selection map.
    public class StartTests : GameTest
    {
        [Fact]
        public void NewUserGetsCoinsAndThePrivacyPolicy()
        {
            // A fresh player lands on the map with the privacy policy popup and 200 coins.
            Boot.Start();
            Type("wait 3");

            Assert.Equal(ScreenType.LevelSelection, Screen);
            Assert.True(Shows(PopUpType.PrivacyPolicy));
            Assert.Equal(200, Coins);
        }

        [Fact]
        public void AcceptingThePolicyPlaysTheTutorialThroughToTheMap()
        {
            Boot.Start();
            Type("wait 3", "tap BtnAcceptPolicies", "wait 2");
            Assert.Equal(ScreenType.InGame, Screen);
            // The tutorial plays fixed levels in order, 799-10 first and then 890-7, each won by a
            // right swipe.
            Assert.Equal("799-10", Level.LevelName);

            Type("swipe right", "wait 3");
            Assert.Equal("890-7", Level.LevelName);

            // The last step needs a tap on the tutorial panel and a right then an up swipe before
            // the map returns.
            Type("swipe right", "wait 1", "tap PnlTutorial", "swipe right", "swipe up", "wait 3");
            Assert.Equal(ScreenType.LevelSelection, Screen);
            Assert.True(Manager<TutorialManager>.Instance.IsFirstTimeTutorialSequenceCompleted());

            // A second start keeps the policy, the tutorial and the coins.
            UnityEngine.Host.PlayerLoop.Reset();
            Boot.Start();
            Type("wait 3");
            Assert.Equal(ScreenType.LevelSelection, Screen);
            Assert.False(Shows(PopUpType.PrivacyPolicy));
            Assert.Equal(200, Coins);
        }

        [Fact]
        public void MapOpensOnlyTheUnlockedLevels()
        {
            ReturningUser(maximumUnlockedLevel: 2);
            Boot.Start();
            // Level 3 lies past the unlocked maximum of 2, so tapping it opens nothing, while
            // level 2 opens the start popup.
            Type("wait 3", "tap Level3");
            Assert.False(Shows(PopUpType.StartLevel));

            Type("tap Level2");
            Assert.True(Shows(PopUpType.StartLevel));
        }

        [Fact]
        public void ChestsOpenOnceTheirPathIsDrawnAndTheRegionDividerGivesItsBatteryOnce()
        {
            ReturningUser(maximumUnlockedLevel: 13);
            UserDataManager.AmountStarsPerLevel = new Dictionary<string, int> { { "1-1", 3 }, { "1-2", 3 } };
            // The player starts on level 9, so tapping level 8 walks past the divider.
            UserDataManager.PlayerCurrentLevelNumber = "9,-1";
            Boot.Start();
            // Going down to level 8 passes the region-3 divider and picks up its battery.
            Type("wait 3", "tap Level8", "wait 5", "tap BtnClose");
            Assert.Equal(6, UserDataManager.BatteryAmount);

            Type("tap Level13", "wait 5", "tap btnPlay", "wait 2", "swipe up", "swipe up", "wait 8");
            // Each won level that has a bonus chest is appended once, in the order played.
            Assert.Equal(new List<string> { "1-13" }, UserDataManager.CanOpenBonusLevelChests);
            Type("tap Bonus4-1", "wait 5", "tap btnPlay", "wait 2", "swipe up", "swipe right", "wait 8");
            Assert.Equal(new List<string> { "1-13", "1-4-1" }, UserDataManager.CanOpenBonusLevelChests);

            // A second start: the chest opens before any level is played, gives its coins once and leads back to the map.
            UnityEngine.Host.PlayerLoop.Reset();
            Boot.Start();
            int coins = Coins;
            // The chest is tapped twice, around Continue, but coins rise by only 300 in total.
            Type("wait 3", "tap Chest1-13", "wait 3", "tap BtnContinue", "tap Chest1-13", "wait 3");
            Assert.Equal(ScreenType.LevelSelection, Screen);
            Assert.Equal(coins + 300, Coins);

            // The collected divider gives nothing when passed again.
            Type("tap Level9", "wait 5", "tap BtnClose", "tap Level8", "wait 5");
            Assert.Equal(6, UserDataManager.BatteryAmount);
        }

        [Fact]
        public void AShortOrSlantedDragDoesNotMoveThePlayer()
        {
            Boot.Start();
            Type("wait 3", "tap BtnAcceptPolicies", "wait 2");
            UnityEngine.Vector3 start = Level.Properties.Player.transform.position;

            // A 30-pixel horizontal drag is too short and a 300-by-300 drag too slanted, so
            // neither moves the player. A 300-pixel drag with only 20 pixels of rise does move it
            // right.
            Type("drag 540 960 570 960", "drag 540 960 840 1260");
            Assert.Equal(start, Level.Properties.Player.transform.position);

            Type("drag 540 960 840 980");
            Assert.True(Level.Properties.Player.transform.position.x > start.x);
        }
    }
}
