/*
 * Plays real levels through typed swipes and taps and checks the player's position, the battery's
 * energy, the screen shown and the level's end result. Play stores a returning user with levels up
 * to 13 open, boots, and starts the level from the map, so most tests begin in game on that level.
 * Energy and a few other values are read from private fields through Inspector. Two theories build
 * a Battery on a bare GameObject instead of booting the game, to check the star thresholds alone.
 */
using System.Collections.Generic;
using System.Globalization;
using MazeGame;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using Player;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The start-level pop-up, playing a level, completing it, failing it and reviving.
    public class PlayTests : GameTest
    {
        // A returning user taps the level on the map and plays it.
        static void Play(int level, int maximumUnlockedLevel = 13)
        {
            // The user data goes in before Boot.Start, so the map shows every level up to
            // maximumUnlockedLevel as open.
            ReturningUser(maximumUnlockedLevel);
            Boot.Start();
            Type("wait 3", "tap Level" + level, "tap btnPlay", "wait 2");
        }

        static Vector3 PlayerAt => Level.Properties.Player.transform.position;

        /// <summary>
        /// Reads the private field _currentEnergy of the HUD battery through reflection.
        /// </summary>
        static float Energy => Inspector.Get<float>(Level.HudBattery, "_currentEnergy");

        [Fact]
        public void TheStartLevelPopUpClosesOrPlaysTheLevelAfterTheInterstitial()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3", "tap Level1", "tap BtnClose");
            Assert.False(Shows(PopUpType.StartLevel));

            Type("tap Level1", "tap btnPlay");
            Assert.Equal(ScreenType.InGame, Screen);
            Assert.Equal("level1", Level.LevelName);
        }

        [Fact]
        public void AWalkwayPickedUpIsDraggedFromTheInventoryToBridgeTheRiver()
        {
            Play(9);
            // Two pacman coins open the pacman door; the walkway lies before a river joint.
            Type("swipe right", "swipe right", "swipe right");
            Vector3 beforeRiver = PlayerAt;
            Type("swipe right");
            // The fourth swipe leaves the player where it stood: the river blocks the way.
            Assert.Equal(beforeRiver, PlayerAt);
            InventoryPickupItem walkway = Menu.GetScreen(ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0];
            Assert.Equal(1, walkway.Amount);

            // GetWorldCorners fills the corners clockwise from bottom-left, so c[0] is bottom-left
            // and c[2] top-right, and their mean is the item's centre.
            Vector3[] c = new Vector3[4];
            ((RectTransform)walkway.transform).GetWorldCorners(c);
            Vector3 tile = Camera.main.WorldToScreenPoint(PlayerAt);
            // The drag goes from the item's centre to the screen point of the player's tile;
            // InvariantCulture writes the coordinates with a dot whatever the machine's culture.
            Type(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", (c[0].x + c[2].x) / 2, (c[0].y + c[2].y) / 2, tile.x, tile.y), "wait 1");
            Assert.Equal(0, walkway.Amount);

            Type("swipe right", "wait 3");
            Assert.Equal(ResultLevelEnded.Won, Level.LevelEndResult);
        }

        [Fact]
        public void ZoomPauseAndRestartWorkInALevelTallerThanTheScreen()
        {
            Play(13);
            CameraControl camera = Camera.main.GetComponent<CameraControl>();
            Type("tap BtnZoom");
            Assert.Equal(CameraControl.CameraState.FULLSCREEN, camera.CurrentCameraState);

            // The second zoom tap leaves full screen, and the swipe moves the player so the
            // restart has a position to undo.
            Type("tap BtnZoom", "swipe up", "tap BtnTopLeftMenu");
            Assert.Equal(ActiveLevel.GamePlayMode.PAUSED, Level.CurrentGamePlayMode);
            Type("tap BtnClose");
            Assert.Equal(ActiveLevel.GamePlayMode.PLAYING, Level.CurrentGamePlayMode);

            Vector3 moved = PlayerAt;
            Type("tap BtnRestart");
            // Restarting puts the player back at its start and refills the battery to 30.
            Assert.NotEqual(moved, PlayerAt);
            Assert.Equal(30f, Energy);
        }

        [Fact]
        public void ABonusLevelRestartedFromTheHelpPopUpIsStillABonusLevel()
        {
            ReturningUser(13);
            // The stars are stored before boot, so the map is built from them.
            UserDataManager.AmountStarsPerLevel = new Dictionary<string, int> { { "1-1", 3 }, { "1-2", 3 } };
            Boot.Start();
            // BtnPanic opens the help pop-up, and BtnRestartLevel restarts from there; the level
            // must still play in Bonus mode afterwards.
            Type("wait 6", "tap Bonus4-1", "wait 5", "tap btnPlay", "wait 2", "tap BtnPanic", "tap BtnRestartLevel", "wait 3");
            Assert.Equal(ActiveLevel.LevelPlayMode.Bonus, Level.CurrentPlayMode);

            Type("swipe up", "swipe right", "wait 8");
            // Winning the bonus level makes its chest, "1-4-1", one that can be opened.
            Assert.Contains("1-4-1", UserDataManager.CanOpenBonusLevelChests);
        }

        [Fact]
        public void FinishingLevel1ShowsItsStarsThenOpensLevel2ForGood()
        {
            // With only level 1 open, finishing it is finishing the highest open level.
            Play(1, maximumUnlockedLevel: 1);
            Type("swipe right", "wait 1");
            Assert.Equal(ScreenType.LevelCompleted, Screen);
            Assert.Equal(3, Level.HudBattery.CurrentStarAmount());

            Type("wait 3");
            Assert.Equal(ScreenType.LevelSelection, Screen);
            Assert.Equal(3, Manager<StarManager>.Instance.GetAllReceivedStars());
            Assert.Equal(200, Coins);

            // A reset and a new boot stand for closing and opening the app, so level 2's pop-up
            // opening shows the unlock was saved in the data folder.
            PlayerLoop.Reset();
            Boot.Start();
            Type("wait 3", "tap Level2");
            Assert.True(Shows(PopUpType.StartLevel));
        }

        [Fact]
        public void RunningOutOfEnergyShowsTheRevivePopUpThenTheFailedScreen()
        {
            Play(4);
            // Eight moves back and forth spend all of level 4's energy without reaching the goal.
            Type("swipe right", "swipe left", "swipe right", "swipe left", "swipe right", "swipe left", "swipe right", "swipe left");
            Assert.Equal(0f, Energy);
            Type("swipe right");
            Assert.True(Shows(PopUpType.Revive));

            // The revive pop-up's countdown runs out in this wait, and the failed screen follows.
            Type("wait 5");
            Assert.Equal(ScreenType.LevelFailed, Screen);
            Type("tap BtnRestartLevel");
            Assert.Equal(ScreenType.InGame, Screen);
            // A restart refills the battery to level 4's full 22.
            Assert.Equal(22f, Energy);
        }

        // Level 4's energy runs out on the ninth swipe; the revive pop-up counts down.
        static void RunOutOfEnergy()
        {
            Play(4);
            Type("swipe right", "swipe left", "swipe right", "swipe left", "swipe right", "swipe left", "swipe right", "swipe left", "swipe right");
        }

        [Fact]
        public void ABatteryRevivesThePlayerWhereItStandsAndTheLevelGoesOn()
        {
            RunOutOfEnergy();
            Vector3 stoppedAt = PlayerAt;
            Type("tap BtnReviveBattery", "wait 5");
            // One battery is taken for the revive.
            Assert.Equal(4, UserDataManager.BatteryAmount);
            Assert.Equal(ScreenType.InGame, Screen);
            // Refilled, less one for the tile it stands on, entered again as the collider comes back.
            Assert.Equal(21f, Energy);
            Assert.Equal(stoppedAt, PlayerAt);

            Type("swipe right", "swipe right", "swipe up", "wait 3");
            Assert.Equal(ResultLevelEnded.Won, Level.LevelEndResult);
        }

        [Fact]
        public void WithoutABatteryTheShopOpensAndAfterItTheCountdownFailsTheLevel()
        {
            // Set before RunOutOfEnergy boots the game, so the user has no battery when the revive
            // pop-up offers one.
            UserDataManager.BatteryAmount = 0;
            RunOutOfEnergy();
            Type("tap BtnReviveBattery", "wait 5");
            Assert.True(Shows(PopUpType.Shop));

            Type("tap BtnClose", "wait 5");
            Assert.Equal(ScreenType.LevelFailed, Screen);
        }

        // Energy spent counts against the level's thresholds (level 1: three stars up to 4, two up to 6).
        [Theory]
        [InlineData(4, 3)]
        [InlineData(6, 2)]
        [InlineData(7, 1)]
        public void StarsFollowTheEnergySpent(int spent, int stars)
        {
            // The battery gets its private fill Image through reflection, as no scene supplies one
            // here.
            Battery battery = new GameObject("Battery").AddComponent<Battery>();
            Inspector.Set(battery, "_fillImage", new GameObject("Fill").AddComponent<Image>());
            // Records the last star count the battery reports through OnChangeBatteryData.
            int changedTo = 3;
            battery.OnChangeBatteryData += s => changedTo = s;
            // Per the comment above, 4 and 6 are the three-star and two-star limits: spending 4
            // keeps 3 stars, 6 keeps 2, and 7 is past both and leaves 1.
            battery.StartNewLevel(16, 4, 6);
            battery.DecreaseEnergy(spent, false, 0f);
            Assert.Equal(stars, battery.CurrentStarAmount());
            Assert.Equal(stars, changedTo);
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(3, 3)]
        public void OnlyFinishingTheHighestOpenLevelOpensTheNext(int maximumUnlockedLevel, int unlockedAfter)
        {
            // With maximumUnlockedLevel 1, winning level 1 raises it to 2; with 3, level 1 is not
            // the highest open level and the value stays 3.
            Play(1, maximumUnlockedLevel);
            Type("swipe right", "wait 4");
            Assert.Equal(unlockedAfter, UserDataManager.MaximumUnlockedLevel);
        }

        // Spikes and enemies take all energy: the level fails without the revive pop-up.
        [Theory]
        [InlineData(6, new[] { "swipe right" })]
        [InlineData(11, new[] { "swipe right", "swipe right" })]
        public void AHitEmptiesTheBatteryAndFailsTheLevel(int level, string[] moves)
        {
            Play(level);
            Type(moves);
            Assert.Equal(0f, Energy);
            // No revive pop-up comes up, and after this wait the failed screen shows.
            Type("wait 2");
            Assert.Equal(ScreenType.LevelFailed, Screen);
            Assert.False(Shows(PopUpType.Revive));
        }

        [Fact]
        public void AClosedDoorBlocksUntilItsSwitchOpensIt()
        {
            Play(4);
            // The first swipe brings the player to the closed door.
            Type("swipe right");
            Vector3 atDoor = PlayerAt;
            Type("swipe up");
            Assert.Equal(atDoor, PlayerAt);

            // Moving right again works the switch, and then the way up is open to the goal.
            Type("swipe right", "swipe up", "wait 3");
            Assert.Equal(ResultLevelEnded.Won, Level.LevelEndResult);
        }

        // Each level is won only through its mechanic.
        [Theory]
        [InlineData(2, new[] { "swipe right" })]
        [InlineData(3, new[] { "swipe right", "swipe down", "swipe down" })] // a key opens its door
        [InlineData(5, new[] { "swipe up", "swipe up" })] // ice slides up to a stop tile
        [InlineData(7, new[] { "swipe right", "swipe right", "swipe right" })] // over a number tile, a portal
        [InlineData(8, new[] { "swipe right", "swipe up", "swipe right" })] // a box pushed onto a plate opens a door
        [InlineData(10, new[] { "swipe right", "swipe up", "swipe down", "swipe right" })] // a switch turns a rotator; a direction tile
        [InlineData(11, new[] { "swipe right", "swipe up", "wait 2", "swipe right", "swipe right" })] // a button fires a turret at the enemy
        [InlineData(12, new[] { "swipe down" })] // breakable and drain floors
        [InlineData(13, new[] { "swipe up", "swipe up" })] // an explosive box slides on ice into a spike
        public void EachMechanicsLevelIsWonByItsSolution(int level, string[] moves)
        {
            Play(level);
            Type(moves);
            // The wait lets the winning move finish and the level record its end result.
            Type("wait 3");
            Assert.Equal(ResultLevelEnded.Won, Level.LevelEndResult);
        }
    }
}
