/*
 * Drives the shop, skip, hint, rewarded-video, interstitial, purchase and skin flows of a booted
 * game and checks coins, unlocked levels, batteries and saved skin choices. The ad managers keep
 * flags and event handlers in static fields that survive PlayerLoop.Reset, so FreshAdState clears
 * them when each test starts and ends and on each Restart. NextVideo moves the stored time of the
 * last rewarded video back past the remote cooldown and waits for the next ad to load, so the next
 * video may play. Coin sums follow from a start of 200 and 150 per coin video.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using Player;
using TMPro;
using UnityEngine.Host;
using Xunit;

namespace Tests
{
    // Skip, hint, coins, shop and purchases, rewarded video, interstitial, skins.
    public class ShopTests : GameTest, IDisposable
    {
        /// <summary>
        /// Runs after GameTest's constructor, so the ad statics are cleared once the engine has
        /// been reset.
        /// </summary>
        public ShopTests()
        {
            FreshAdState();
        }

        /// <summary>
        /// ShopTests lists IDisposable again, so this explicit method is what the interface calls;
        /// it clears the ad statics, then runs GameTest's Dispose, which resets the loop and
        /// deletes the data folder.
        /// </summary>
        void IDisposable.Dispose()
        {
            FreshAdState();
            Dispose();
        }

        [Fact]
        public void SkippingTakes200CoinsAndWithTooFewTheVideoSkips()
        {
            ReturningUser();
            Boot.Start();
            // The skip costs 200, all of a new user's coins: it leaves 0, marks level 1 skipped
            // and opens level 2.
            Type("wait 3", "tap Level1", "tap btnSkip", "tap BtnBuySkip");
            Assert.Equal(0, Coins);
            Assert.Equal(2, UserDataManager.MaximumUnlockedLevel);
            Assert.True(Manager<LevelManager>.Instance.GetSkippedLevel(1));

            // Too few coins: the shop opens and nothing is skipped; the pop-up's video skips.
            Type("tap Level2", "tap btnSkip", "tap BtnBuySkip");
            Assert.True(Shows(PopUpType.Shop));
            Assert.Equal(2, UserDataManager.MaximumUnlockedLevel);
            // The video skips level 2 at no cost: level 3 opens and the coins stay at 0.
            Type("tap BtnClose", "tap BtnWatchVideo");
            Assert.Equal(3, UserDataManager.MaximumUnlockedLevel);
            Assert.Equal(0, Coins);
        }

        [Fact]
        public void TheSolutionCosts350CoinsOrAVideoPlaysInHintModeAndIsBoughtOnce()
        {
            ReturningUser(maximumUnlockedLevel: 3);
            UserDataManager.RocoinAmount = 400;
            Boot.Start();
            // The video route costs nothing: 400 coins remain.
            Type("wait 3", "tap Level1", "tap btnWatchSolution", "tap BtnWatchVideo");
            Assert.Equal(ActiveLevel.LevelPlayMode.Hint, Level.CurrentPlayMode);
            Assert.Equal(400, Coins);

            // Buying costs 350: 400 - 350 = 50.
            Type("tap BtnGoToLevelSelection", "tap Level3", "tap btnWatchSolution", "tap BtnBuyHint");
            Assert.Equal("level3", Level.LevelName);
            Assert.Equal(ActiveLevel.LevelPlayMode.Hint, Level.CurrentPlayMode);
            Assert.Equal(50, Coins);
            // Picking up the key numbers it as the solution's first step.
            Type("wait 2", "swipe right");
            HintBadgeManager badge = UnityEngine.Object.FindObjectOfType<HintBadgeManager>();
            // Reads the private _hintStep1 badge and the text of its txtStepNumber child.
            Assert.Equal("1", Inspector.Get<UnityEngine.GameObject>(badge, "_hintStep1").transform.Find("txtStepNumber").GetComponent<TextMeshPro>().text);

            // The hint for level 3 is bought already, so it opens in hint mode and the coins stay
            // at 50.
            Type("tap BtnGoToLevelSelection", "tap Level3", "tap btnWatchSolution");
            Assert.Equal(ActiveLevel.LevelPlayMode.Hint, Level.CurrentPlayMode);
            Assert.Equal(50, Coins);
        }

        [Fact]
        public void AShopVideoAddsItsCoinsAndTheCooldownRefusesTheNextUntilItsTimeIsUp()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3", "tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            // 200 to start plus the video's 150 gives 350, and the top bar shows the new amount.
            Assert.Equal(350, Coins);
            Assert.Equal("350", Inspector.Get<TextMeshProUGUI>(Menu.TopBar, "_txtAmountCurrency").text);

            // The next video has loaded again, but the cooldown still refuses it.
            Type("tap BtnClose", "wait 30", "tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            Assert.Equal(350, Coins);

            // The clock passes the remote settings' cooldown.
            long cooldown = RemoteSettings.Settings.min_sec_between_rewarded_video;
            // The time is stored as a DateTime.ToBinary value in text; setting it cooldown + 1
            // seconds back puts the cooldown behind.
            UserDataManager.LastTimeRewardedVideo = DateTime.Now.AddSeconds(-cooldown - 1).ToBinary().ToString();
            Type("tap BtnClose", "tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            Assert.Equal(500, Coins);
        }

        // Each video's handler removes itself once it has paid, so a later video elsewhere pays only its own reward.
        [Fact]
        public void EachVideoPaysOnlyItsOwnReward()
        {
            ReturningUser();
            Boot.Start();
            // A skip video on level 1 opens level 2.
            Type("wait 3", "tap Level1", "tap btnSkip", "tap BtnWatchVideo");
            Assert.Equal(2, UserDataManager.MaximumUnlockedLevel);

            NextVideo();
            Type("tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            // Only the shop's 150 is paid; level 2 stays the highest open level, so the skip was
            // not paid again.
            Assert.Equal(350, Coins);
            Assert.Equal(2, UserDataManager.MaximumUnlockedLevel);

            NextVideo();
            Type("tap BtnBuyMore", "tap BtnWatchAdBatteries");
            Assert.Equal(350, Coins);
            // The battery video adds a battery and no coins.
            Assert.Equal(6, UserDataManager.BatteryAmount);

            NextVideo();
            Type("tap BtnTopLeftBack", "tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            // Only 150 more coins: 350 + 150 = 500, and the batteries stay at 6.
            Assert.Equal(500, Coins);
            Assert.Equal(6, UserDataManager.BatteryAmount);
        }

        // A video that cannot start takes its handler off again, so a later video does not pay its reward.
        [Fact]
        public void AnUnplayedVideosRewardIsNotPaidByALaterOne()
        {
            ReturningUser();
            Boot.Start();
            // The second coin video of the Shop screen has no ad loaded yet.
            Type("wait 3", "tap BtnOpenShop", "tap BtnBuyMore", "tap BtnWatchAdRocoin", "tap BtnWatchAdRocoin");
            NextVideo();
            Type("tap BtnTopLeftBack", "tap BtnOpenShop", "tap BtnWatchRewardedVideo");
            // 500 = 200 + 150 from the first coin video + 150 from the shop video; nothing extra
            // for the coin video that never played.
            Assert.Equal(500, Coins);

            // The shop pop-up's video offline: "No internet".
            NextVideo();
            // The network is off for the tap only, so the video cannot start; it is back on before
            // the next video.
            Type("tap BtnClose", "tap BtnOpenShop", "network off", "tap BtnWatchRewardedVideo", "network on", "tap BtnClose");
            NextVideo();
            Type("tap BtnBuyMore", "tap BtnWatchAdBatteries");
            // The battery video still pays only its battery: coins stay at 500.
            Assert.Equal(500, Coins);
            Assert.Equal(6, UserDataManager.BatteryAmount);
        }

        [Fact]
        public void TheStoreRefusesCoinPacksABundleAndNoAdsAndNothingChanges()
        {
            ReturningUser();
            Boot.Start();
            Type("wait 3");
            int batteries = UserDataManager.BatteryAmount;
            var refused = new List<string>();
            // Collects the product id of each purchase the store fails.
            Manager<IAPurchaseManager>.Instance.OnProcessingPurchaseFailed += refused.Add;
            Type("tap BtnOpenShop", "tap ShopItem(Clone)", "tap BtnBuyMore", "tap BtnBundle", "tap BtnBuyNoAds");

            // Product ids are the package name, a dot and the product's own name.
            string id = AppSettings.PACKAGE_NAME + ".";
            Assert.Equal(new[] { id + "coinpack_small", id + "bundle", id + "noads" }, refused);
            Assert.Equal(200, Coins);
            Assert.Equal(batteries, UserDataManager.BatteryAmount);
            Assert.False(UserDataManager.NoAdsBought);
        }

        [Fact]
        public void TheInterstitialShowsBeforeALevelAtTheSettingsDelaysAndNotAfterNoAds()
        {
            ReturningUser();
            Boot.Start();
            int shown = 0;
            // Counts only opens that are not rewarded, that is, interstitials.
            AdmobManager.OnVideoOrInterstitialOpened += rewarded => shown += rewarded ? 0 : 1;
            // Level 1: the first one 240 s after the start, then 240 s apart.
            Type("wait 3", "tap Level1", "tap btnPlay");
            Assert.Equal(ScreenType.InGame, Screen);
            Assert.Equal(0, shown);
            // The 240 s wait reaches the delay, so the next level start shows one interstitial.
            Type("tap BtnTopLeftMenu", "tap BtnQuitLevel", "wait 240", "tap Level1", "tap btnPlay");
            Assert.Equal(1, shown);
            // Right after that one the delay has not passed again, so no second interstitial
            // shows.
            Type("tap BtnTopLeftMenu", "tap BtnQuitLevel", "tap Level1", "tap btnPlay");
            Assert.Equal(1, shown);
            Assert.Equal(ScreenType.InGame, Screen);

            // A paid pack and no-ads (the test's own payment): the coins come, the interstitial stops.
            UnityEngine.Purchasing.StoreStandIn.TestPaymentsAccepted = true;
            Type("tap BtnTopLeftMenu", "tap BtnQuitLevel", "tap BtnOpenShop", "tap ShopItem(Clone)");
            // The pack's payment is accepted: 200 coins to start, 1200 after.
            Assert.Equal(1200, Coins);
            // After no-ads, even a 240 s wait brings no interstitial: the count stays at 1.
            Type("tap BtnBuyNoAds", "wait 240", "tap Level1", "tap btnPlay");
            Assert.True(UserDataManager.NoAdsBought);
            Assert.Equal(ScreenType.InGame, Screen);
            Assert.Equal(1, shown);
        }

        [Fact]
        public void ASkinCosts800CoinsItsEquipOutlivesARestartAndTooFewCoinsLeadToTheShop()
        {
            ReturningUser();
            UserDataManager.RocoinAmount = 1000;
            Boot.Start();
            Type("wait 3", "tap BtnOpenSkinShop", "tap SkinSUNNY", "tap BtnBuySkin");
            // 1000 - 800 = 200, and the bought skin is equipped.
            Assert.Equal(200, Coins);
            Assert.Equal("SUNNY", UserDataManager.CurrentEquipedSkin);

            // 200 coins are too few for ROBO, so the shop pop-up opens with its insufficient-funds
            // part, and ROBO stays locked.
            Type("tap SkinROBO", "tap BtnBuySkin");
            Assert.True(Shows(PopUpType.Shop));
            Assert.NotNull(Menu.GetPopUp(PopUpType.Shop).GetComponent<InsufficientFunds>());
            Assert.False(Manager<SkinManager>.Instance.IsSkinUnlocked("ROBO"));
            Type("tap BtnBuyMore");
            Assert.Equal(ScreenType.Shop, Screen);

            // Each Restart boots a new engine on the same data folder, so the skin read back is
            // the saved one.
            Restart();
            Assert.Equal("SUNNY", Manager<SkinManager>.Instance.GetCurrentSkin().Id);
            Type("tap BtnOpenSkinShop", "tap SkinCLEVER", "tap BtnEquipSkin");
            Restart();
            Assert.Equal("CLEVER", Manager<SkinManager>.Instance.GetCurrentSkin().Id);
            // Equipping CLEVER costs no coins: they stay at 200.
            Assert.Equal(200, Coins);
        }

        [Fact]
        public void AChestsBonusSkinIsEquippedThroughTheEquipScreen()
        {
            ReturningUser(maximumUnlockedLevel: 5);
            // The bonus level is stored as completed and its chest as one that can be opened,
            // before boot.
            UserDataManager.CompletedBonusLevels = new List<string> { "1-4-1" };
            UserDataManager.CanOpenBonusLevelChests = new List<string> { "1-4-1" };
            Boot.Start();
            Type("wait 3");
            int coins = Coins;
            Type("tap Chest1-4-1", "wait 3", "tap BtnEquipSkin");
            Assert.Equal(ScreenType.EquipSkin, Screen);
            Assert.Equal("GOLDEN", UserDataManager.CurrentEquipedSkin);
            // The skin screen goes back to the map the chest was opened on.
            Type("tap BtnContinue");
            Assert.Equal(ScreenType.LevelSelection, Screen);
            // The chest pays 100 coins along with the skin.
            Assert.Equal(coins + 100, Coins);
        }

        // The clock passes the remote settings' cooldown and the next video loads.
        static void NextVideo()
        {
            // Same step as the cooldown test: the last video's time is moved back past the remote
            // cooldown, and the 30 s wait lets the next ad load.
            UserDataManager.LastTimeRewardedVideo = DateTime.Now.AddSeconds(-RemoteSettings.Settings.min_sec_between_rewarded_video - 1).ToBinary().ToString();
            Type("wait 30");
        }

        static void Restart()
        {
            // PlayerLoop.Reset leaves the ad statics as they were, so they are cleared before
            // booting again.
            PlayerLoop.Reset();
            FreshAdState();
            Boot.Start();
            Type("wait 3");
        }

        // The ads keep their state and events in statics, which a new process starts blank: clear what an earlier run left there.
        static void FreshAdState()
        {
            foreach (Type t in new[] { typeof(AdmobManager), typeof(AdvertisingManager) })
            {
                // Scans every static field of both managers, public or not; the backing field of a
                // field-like event is a delegate, so setting it to null drops all its handlers.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(bool))
                    {
                        // Delegates become null and bools false; static fields of any other type
                        // keep their values.
                        f.SetValue(null, f.FieldType == typeof(bool) ? false : null);
                    }
                }
            }
        }
    }
}
