/*
 * Drives the game end to end through scripted command strings passed to Type, then checks stored
 * user data, printed console lines, scheduled notifications and which popups are active. Each test
 * sets up a returning user, and optionally a remote settings file, before Boot.Start. Restart
 * resets the player loop and boots again, so a test can check what survives a relaunch. Printed
 * captures standard output around a batch of commands, and PromoShown and SoundPlayed read private
 * manager fields through Inspector. The explicit Dispose clears the remote-config environment
 * variable before calling Dispose, so one test's remote settings do not reach the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using Player;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
    // Settings, sharing, reminders, Facebook friends, analytics, remote settings, promos, the back button.
    public class SocialTests : GameTest, IDisposable
    {
        /// <summary>
        /// Simulates a relaunch. The loop reset comes first so the second Boot.Start runs on a
        /// fresh loop against whatever was stored before. The three-second wait lets the start
        /// sequence finish before the caller taps anything.
        /// </summary>
        static void Restart()
        {
            PlayerLoop.Reset();
            Boot.Start();
            Type("wait 3");
        }

        /// <summary>
        /// Sends OnApplicationPause with true, which the tests use to make the game schedule its
        /// reminders and cache Facebook friends.
        /// </summary>
        static void Pause() => PlayerLoop.SendApplicationMessage("OnApplicationPause", true);

        // What the game prints while the lines are typed.
        static string Printed(params string[] lines)
        {
            // The current writer is kept so the finally block can restore it even if a command
            // throws. Otherwise later output would keep going into a discarded StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Type(lines);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Callers split this text on '\n' or search it with regular expressions.
            return output.ToString();
        }

        // The remote settings file that the next starts fetch.
        void RemoteSettingsFile(string json)
        {
            // The file goes under DataDir and MAZE_REMOTE_CONFIG points at it. Call this before
            // Boot.Start, because the tests expect the following start to read it.
            string file = Path.Combine(DataDir, "remote.json");
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(file, json);
            Environment.SetEnvironmentVariable("MAZE_REMOTE_CONFIG", file);
        }

        /// <summary>
        /// xUnit disposes the test class after each test, so the variable is cleared every time,
        /// even when the test failed.
        /// </summary>
        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("MAZE_REMOTE_CONFIG", null);
            Dispose();
        }

        /// <summary>
        /// Finds the one promo entry of the given type in the menu's private _allPromoPopups list.
        /// Single throws if there is none or more than one. The result is whether its game object
        /// is active in the hierarchy.
        /// </summary>
        static bool PromoShown(PromoPopupType type) => Inspector.Get<System.Collections.Generic.List<MenuManager.PromoPopData>>(Menu, "_allPromoPopups").Single(p => p.PromoType == type).PromoGameObject.activeInHierarchy;

        /// <summary>
        /// A sound counts as played when any SFX source of the audio manager holds a clip, so a
        /// silent game must leave every clip null.
        /// </summary>
        static bool SoundPlayed() => Inspector.Get<AudioSource[]>(Manager<AudioManager>.Instance, "_sfxSources").Any(s => s.clip != null);

        [Fact]
        public void MutingTheSoundIsKeptAfterARestartAndSilencesTheGame()
        {
            ReturningUser();
            Boot.Start();
            // With sound on, opening and closing the settings menu must leave a clip on some SFX
            // source.
            Type("wait 3", "tap BtnTopLeftMenu", "key Escape");
            Assert.True(SoundPlayed());

            Type("tap BtnTopLeftMenu", "tap BtnToggleSound", "tap BtnClose");
            Restart();
            Type("tap BtnTopLeftMenu");
            // After the restart, the settings popup's mute icon must use the soundMuted sprite,
            // showing that the toggle was stored.
            Assert.Equal("soundMuted", Inspector.Get<Image>(Menu.GetPopUp(PopUpType.Settings).GetComponent<SettingsPopUp>(), "_muteIcon").sprite.name);
            // Level 1 is won with one right swipe, and nothing may set a clip during play.
            Type("key Escape", "tap Level1", "tap btnPlay", "wait 1", "swipe right", "wait 3");
            Assert.False(SoundPlayed());
        }

        [Fact]
        public void SharingTheAppPrintsTheTextAndPaysItsCoinsOnce()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");
            int coins = Coins;

            // Shares twice in one session. Both shares print a [Share] line with the text, yet the
            // coins rise by 250 only once.
            string shared = Printed("tap BtnTopLeftMenu", "tap BtnShareAppToFriends", "tap BtnTopLeftMenu", "tap BtnShareAppToFriends");
            Assert.Equal(2, shared.Split('\n').Count(l => l.StartsWith("[Share]") && l.Contains("come and play")));
            Assert.Equal(coins + 250, Coins);

            // After a restart the reward counts as paid: a third share adds nothing.
            Restart();
            Type("tap BtnTopLeftMenu", "tap BtnShareAppToFriends");
            Assert.Equal(coins + 250, Coins);
        }

        [Fact]
        public void PausingSchedulesTheRemindersOfDayOneAndDaySevenFromTheFirstStart()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");
            // TimeFirstStartUp holds the string form of DateTime.ToBinary, so it is parsed to a
            // long and decoded back.
            DateTime first = DateTime.FromBinary(Convert.ToInt64(UserDataManager.TimeFirstStartUp));

            Pause();
            // Two pauses must still leave exactly two reminders, so each pause replaces the
            // earlier schedule instead of adding to it.
            Pause();
            var reminders = NotificationService.ScheduledNotifications;
            Assert.Equal(new[] { "DAY1", "DAY7" }, reminders.Select(n => (string)n.UserInfo["notificationAtDay"]));
            Assert.Equal("EarnCoins", reminders[0].UserInfo["notificationGoal"]);
            // Each fire date must lie within plus or minus five seconds of one day and seven days
            // after the first start.
            Assert.InRange((reminders[0].FireDate - first.AddDays(1)).TotalSeconds, -5, 5);
            Assert.InRange((reminders[1].FireDate - first.AddDays(7)).TotalSeconds, -5, 5);

            // Two days after the first start only the week reminder is ahead, and it offers the coins.
            UserDataManager.TimeFirstStartUp = DateTime.Now.AddDays(-2).ToBinary().ToString();
            // With the first start moved two days back, the day-one time is already past, so a
            // single pause leaves only DAY7.
            Pause();
            Assert.Equal("DAY7", Assert.Single(NotificationService.ScheduledNotifications).UserInfo["notificationAtDay"]);
            Assert.Equal("EarnCoins", NotificationService.ScheduledNotifications[0].UserInfo["notificationGoal"]);
        }

        [Fact]
        public void OpeningTheAppFromTheCoinsReminderPaysAtTheEndOfTheNextLevelOnly()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");
            Pause();
            int coins = Coins;
            // Opening the app from the EarnCoins reminder and resuming with pause false must not
            // pay at once.
            NotificationService.Launch(NotificationService.ScheduledNotifications.First(n => (string)n.UserInfo["notificationGoal"] == "EarnCoins"));
            PlayerLoop.SendApplicationMessage("OnApplicationPause", false);
            Assert.Equal(coins, Coins);

            Type("tap Level1", "tap btnPlay", "wait 1", "swipe right", "wait 3");
            // The test checks for at least 250 more, since winning the level may add coins of its
            // own. The pending extra coins drop back to 0, so they are paid only once.
            Assert.True(Coins >= coins + 250);
            Assert.Equal(0, Manager<EconomyManager>.Instance.GetExtraCoinsEndOfLevel);

            // The coins were earned: the next reminders no longer offer them.
            Pause();
            Assert.DoesNotContain(NotificationService.ScheduledNotifications, n => (string)n.UserInfo["notificationGoal"] == "EarnCoins");
        }

        [Fact]
        public void FacebookFriendsShowOnTheirLevelsFromTheDatabaseAndTheCacheUntilLogout()
        {
            ReturningUser(maximumUnlockedLevel: 2);
            Directory.CreateDirectory(DataDir);
            string database = Path.Combine(DataDir, "firebase-database.json");
            // Seeds the local database file with a single record, user 10002 on level 2 with 5
            // stars.
            File.WriteAllText(database, "{\"users\":{\"10002\":{\"LevelNr\":2,\"Stars\":5,\"Skin\":\"CLEVER\"}}}");
            Boot.Start();
            Type("wait 3", "tap BtnLoginFacebook", "wait 1");

            // Describes each friend panel as name@level of the level button it sits under, joined
            // by commas. An empty string means no panel exists.
            Func<string> friendsShown = () => string.Join(",", UnityEngine.Object.FindObjectsOfType<LevelSelectionFacebookFriendPanel>()
                .Select(f => f.Friend.Name + "@" + f.transform.parent.GetComponent<LevelSelectionLevelButton>().LevelNr));
            Assert.Equal("Ann@2", friendsShown());
            string record = File.ReadAllText(database);
            // Logging in also writes a record for 10001 with level 2 and the current skin id.
            Assert.Contains("\"10001\":{\"FireBaseId\":\"fb-10001\",\"Stars\":0,\"LevelNr\":2,\"Skin\":\"" + Manager<SkinManager>.Instance.GetCurrentSkin().Id + "\"}", record);

            // Pausing caches the friends: after a restart they show without the database.
            Pause();
            // With the database deleted, the panels seen after the restart can only come from what
            // the pause cached.
            File.Delete(database);
            Restart();
            Assert.Equal("Ann@2", friendsShown());

            Type("tap BtnLogoutFacebook");
            // Logging out removes the panels at once. After a restart the user is still logged out
            // and none are shown.
            Assert.Equal("", friendsShown());
            Restart();
            Assert.False(Facebook.Unity.FB.IsLoggedIn);
            Assert.Equal("", friendsShown());
        }

        [Fact]
        public void StartingAndFinishingALevelPrintsItsAnalyticsEvents()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");

            // Captures the console while level 1 is won with one right swipe. The expected lines
            // come from several analytics outputs, and the completion line carries score=3.
            string printed = Printed("tap Level1", "tap btnPlay", "wait 1", "swipe right", "wait 3");
            Assert.Contains("[GameAnalytics] progression Start 1", printed);
            Assert.Contains("[Analytics] LevelFirstStart", printed);
            Assert.Contains("[GameAnalytics] progression Complete 1 score=3", printed);
            Assert.Contains("[Analytics] FirstLevelCompleted", printed);
            Assert.Contains("[Facebook] AppEvent fb_mobile_level_achieved", printed);
        }

        [Fact]
        public void ReplayingALevelReportsItsFirstCompletionOnceAndItsStartsAndCompletionsWhenTheNextStarts()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");

            string[] win1 = { "tap Level1", "tap btnPlay", "wait 1", "swipe right", "wait 4" };
            // Wins level 1 twice, then starts level 2. FirstLevelCompleted must appear once, and
            // starting level 2 must report level 1's tally of two starts and two completions.
            string printed = Printed(win1.Concat(win1).Append("tap Level2").Append("tap btnPlay").ToArray());
            Assert.Single(Regex.Matches(printed, @"\[Analytics\] FirstLevelCompleted "));
            Assert.Matches(@"\[Analytics\] FinalLevelCompleted .*LevelNr=L1 .*LevelStartedAmount=2 .*LevelCompletedAmount=2", printed);
        }

        [Fact]
        public void TheRemoteSwipeTypeLetsThePlayerMoveBeforeTheFingerIsLifted()
        {
            ReturningUser();
            RemoteSettingsFile("{\"SwipeType\":\"drag\"}");
            Boot.Start();
            Type("wait 3", "tap Level1", "tap btnPlay", "wait 1");
            Vector3 start = Level.Properties.Player.transform.position;

            Device.MousePosition = new Vector2(400, 960);
            Device.SetMouseButton(0, true);
            // Moves the held pointer right in 20-pixel steps from 420 to 700, one frame per step,
            // without releasing the button. The player must move anyway.
            for (int x = 420; x <= 700; x += 20)
            {
                PlayerLoop.Frame();
                Device.MousePosition = new Vector2(x, 960);
            }
            PlayerLoop.Run(1);
            Assert.True(Level.Properties.Player.transform.position.x > start.x);
        }

        [Fact]
        public void PromosShowAtTheCountedStartsAndOnLeavingTheMapUntilDontAskAgain()
        {
            ReturningUser();
            // The remote settings name RateUs as the start promo and PlayerSatisfied as the
            // close-app promo, with the timing values that produce the pattern asserted below.
            RemoteSettingsFile("{\"start_delay_firsttime\":1,\"start_freq\":1,\"min_sec_installation_promo\":0,\"min_sec_between_promo\":600,\"popups_at_start\":\"RateUs\",\"popups_at_closeapp\":\"PlayerSatisfied\"}");
            bool[] shown = new bool[6];
            for (int i = 0; i < shown.Length; i++)
            {
                Restart();
                shown[i] = PromoShown(PromoPopupType.RateUs);
                if (shown[i])
                {
                    // The fourth start (i == 3) answers with don't-show-again and the others close
                    // the popup with Escape. Either way it must be gone afterwards.
                    Type(i == 3 ? "tap BtnDontShowAgain" : "key Escape");
                    Assert.False(PromoShown(PromoPopupType.RateUs));
                }
            }
            // RateUs shows on the second and fourth starts only. After don't-show-again on the
            // fourth, the fifth and sixth stay false.
            Assert.Equal(new[] { false, true, false, true, false, false }, shown);

            // Back on the map offers the close-app promo; disliking the game opens the feedback form.
            Type("key Escape");
            Assert.True(PromoShown(PromoPopupType.PlayerSatisfied));
            // After the short text "bad" the feedback popup is open. The longer text is then sent,
            // and six seconds later the feedback popup is closed and an error popup shows.
            Type("tap BtnDislikeTheGame", "type InputFeedback bad", "tap BtnSendFeedback");
            Assert.True(PromoShown(PromoPopupType.FeedBack));
            Type("type InputFeedback The levels are great fun", "tap BtnSendFeedback", "wait 6");
            Assert.False(PromoShown(PromoPopupType.FeedBack));
            Assert.True(Shows(PopUpType.Error));

            // A promo was shown in this session: back on the map now quits.
            Type("key Escape", "key Escape");
            Assert.True(PlayerLoop.QuitRequested);
        }

        [Fact]
        public void EscapeStepsBackThroughPopupsFromALevelToTheMapAndQuitsOnTheMap()
        {
            ReturningUser();
            Boot.Start();
            // Escape unwinds one popup at a time: contact-us back to settings, then settings to
            // none.
            Type("wait 3", "tap BtnTopLeftMenu", "tap BtnSupport");
            Assert.True(Shows(PopUpType.ContactUs));
            Type("key Escape");
            Assert.True(Shows(PopUpType.Settings));
            Type("key Escape");
            Assert.Null(Menu.GetCurrentPopUp());

            // Inside a level, Escape opens settings and a second Escape closes it while staying in
            // game. The quit button then returns to the map.
            Type("tap Level1", "tap btnPlay", "wait 1", "key Escape");
            Assert.True(Shows(PopUpType.Settings));
            Type("key Escape");
            Assert.Null(Menu.GetCurrentPopUp());
            Assert.Equal(ScreenType.InGame, Screen);
            Type("key Escape", "tap BtnQuitLevel");
            Assert.Equal(ScreenType.LevelSelection, Screen);

            // On the map with no popup open, Escape requests that the app quit.
            Type("key Escape");
            Assert.True(PlayerLoop.QuitRequested);
        }
    }
}
