using MazeGame.Managers;
using MazeGame.Util.Extensions;
using Player;
using Xunit;

namespace Tests
{
    // Jobs 1–3: start, first-time tutorial, level selection map.
    public class StartTests : GameTest
    {
        [Fact]
        public void NewUserGetsCoinsAndThePrivacyPolicy()
        {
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
            Assert.Equal("799-10", Level.LevelName);

            Type("swipe right", "wait 3");
            Assert.Equal("890-7", Level.LevelName);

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
            Type("wait 3", "tap Level3");
            Assert.False(Shows(PopUpType.StartLevel));

            Type("tap Level2");
            Assert.True(Shows(PopUpType.StartLevel));
        }

        [Fact]
        public void AShortOrSlantedDragDoesNotMoveThePlayer()
        {
            Boot.Start();
            Type("wait 3", "tap BtnAcceptPolicies", "wait 2");
            UnityEngine.Vector3 start = Level.Properties.Player.transform.position;

            Type("drag 540 960 570 960", "drag 540 960 840 1260");
            Assert.Equal(start, Level.Properties.Player.transform.position);

            Type("drag 540 960 840 980");
            Assert.True(Level.Properties.Player.transform.position.x > start.x);
        }
    }
}
