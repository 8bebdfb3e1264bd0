/*
 * Keeps the player's coin and battery balances in UserDataManager and raises events on every
 * change, so the UI can update and the source or sink can be logged. It also starts in-app
 * purchases through IAPurchaseManager and turns their results into coin credits or the no-ads
 * state. A stored coin amount of -1 means a new user: on app start such a user gets the default
 * coins through the same credit path.
 */
using MazeGame.Util.Device;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MazeGame.Managers {
    public class EconomyManager : Manager<EconomyManager> {

        /// <summary>
        /// Coins a new user receives once, through SetDefaultRocoinsValue.
        /// </summary>
        public const int DEFAULT_ROCOIN_AMOUNT = 200;
        public const int DEFAULT_BATTERY_AMOUNT = 5;

        public const int COST_SKIP_ROCOIN = 200;
        public const int COST_TEMP_NO_ADS_ROCOIN = 4000;
        public const int COST_SOLUTION_ROCOIN = 350;
        public const int COST_TEMP_NO_ADS = 1500;
        public const int COST_SKIN_COMMON_ROCOIN = 800;
        public const int COST_SKIN_RARE_ROCOIN = 800;
        public const int COST_SKIN_LEGENDARY_ROCOIN = 800;
        public const int RECEIVE_ROCOIN_LEVEL_COMPLETED = 10;
        public const int RECEIVE_ROCOIN_REWARDEDVIDEO = 150;
        public const int RECEIVE_BATTERY_REWARDEDVIDEO = 1;
        /// <summary>
        /// Also used as the maximum number of coin icons animated for a coin-pack purchase.
        /// </summary>
        public const int RECEIVE_ROCOIN_BONUS_STAR = 20;

        [Serializable]
        public struct IAPItemData {
            public ShopItemType itemType;
            public IAPurchaseManager.ConsumableProducts consumableProduct;
            public int amountRocoin;
            public int amountBatteries;
            public bool onSale;
            public Sprite spriteIcon;
        }

        /// <summary>
        /// Public so the inspector can fill it; ItemData gives the same list to code.
        /// </summary>
        public List<IAPItemData> _itemData;

        public List<IAPItemData> ItemData {
            get { return _itemData; }
            private set { _itemData = value; }
        }

        /// <summary>
        /// addedValue is negative and isIncreased false for decreases; SourceOrSink and item are
        /// labels passed by the caller.
        /// </summary>
        public delegate void OnRoCoinDataChanged(int NewAmount, int addedValue, bool isIncreased, string SourceOrSink, string item);
        public event OnRoCoinDataChanged OnChangeRoCoinData;

        public delegate void OnBatteryDataChanged(int NewAmount, int addedValue);
        public event OnBatteryDataChanged OnChangeBatteryData;

        public delegate void OnNoAdsBought();
        public event OnNoAdsBought OnNoAdsBoughtData;

        /// <summary>
        /// Plain storage; this class neither reads nor writes it.
        /// </summary>
        public int GetExtraCoinsEndOfLevel { get; set; }

        public delegate void PurchaseCoinSuccess();
        public event PurchaseCoinSuccess OnPurchaseCoinSuccess;

        private void Awake() {
            // Purchase failures only get a log line in OnPurchaseFailed.
            Manager<IAPurchaseManager>.Instance.OnProcessingPurchaseFailed += OnPurchaseFailed;

            // -1 marks a balance that has never been set; the grant waits until the app has
            // started.
            if (UserDataManager.RocoinAmount == -1) {
                PerformanceManager.OnAppStarted += SetDefaultRocoinsValue;
            }
        }

        private void SetDefaultRocoinsValue() {
            // Checked again because the balance may have been set between Awake and app start.
            if (UserDataManager.RocoinAmount == -1) {
                // Reset to 0 first, so the new user ends with exactly DEFAULT_ROCOIN_AMOUNT and
                // the event reports 200 added to a total of 200.
                UserDataManager.RocoinAmount = 0;
                IncreaseRoboCoins(DEFAULT_ROCOIN_AMOUNT, "Game", "NewUser");
            }
        }

        public int GetPriceOfSkinType(SkinType type) {
            switch (type) {
                case SkinType.COMMON: {
                    return COST_SKIN_COMMON_ROCOIN;
                }
                case SkinType.RARE: {
                    return COST_SKIN_RARE_ROCOIN;
                }
                case SkinType.LEGENDARY: {
                    return COST_SKIN_LEGENDARY_ROCOIN;
                }
                default: {
                    // Skin types not listed cost nothing.
                    return 0;
                }
            }
        }

        public bool HasEnoughRoCoins(int amountNeeded) {
            return (UserDataManager.RocoinAmount >= amountNeeded);
        }

        public void IncreaseRoboCoins(int amountToIncrease, string source, string item) {
            Debug.Log("PURCHASING INCREASE ROCOINS: " + amountToIncrease);
            // No upper limit and no check for negative input.
            UserDataManager.RocoinAmount = UserDataManager.RocoinAmount + amountToIncrease;
            
                       
            if (OnChangeRoCoinData != null) {
                OnChangeRoCoinData(UserDataManager.RocoinAmount, amountToIncrease, true, source, item);
            }
        }

        public void DecreaseRoCoins(int amountToDecrease, string sink, string item) {
            
            // The balance is clamped at 0, but the event still reports the full requested amount:
            // with 100 coins, taking 350 leaves 0 and reports -350.
            UserDataManager.RocoinAmount = UserDataManager.RocoinAmount - amountToDecrease;
            if (UserDataManager.RocoinAmount < 0) {
                UserDataManager.RocoinAmount = 0;
            }
            if (OnChangeRoCoinData != null) {
                OnChangeRoCoinData(UserDataManager.RocoinAmount, -amountToDecrease, false, sink, item);
            }
        }

        public bool HasEnoughBatteries(int amountNeeded) {
            return (UserDataManager.BatteryAmount >= amountNeeded);
        }

        public void IncreaseBatteries(int amountToIncrease) {
            // Same pattern as the coins, without source labels.
            UserDataManager.BatteryAmount = UserDataManager.BatteryAmount + amountToIncrease;
            if (OnChangeBatteryData != null) {
                OnChangeBatteryData(UserDataManager.BatteryAmount, amountToIncrease);
            }
        }

        public void DecreaseBatteries(int amountToDecrease) {
            // Clamped at 0 like the coins; the event reports the requested amount as negative.
            UserDataManager.BatteryAmount = UserDataManager.BatteryAmount - amountToDecrease;
            if (UserDataManager.BatteryAmount < 0) {
                UserDataManager.BatteryAmount = 0;
            }
            if (OnChangeBatteryData != null) {
                OnChangeBatteryData(UserDataManager.BatteryAmount, -amountToDecrease);
            }
        }

        public void RestoreApplePurchases() {
            // -= then += keeps a single handler when purchases are restored or bought more than
            // once.
            Manager<IAPurchaseManager>.Instance.OnPurchaseNonConsumableFinished -= OnPurchaseNonConsumableFinished;
            Manager<IAPurchaseManager>.Instance.OnPurchaseNonConsumableFinished += OnPurchaseNonConsumableFinished;
            Manager<IAPurchaseManager>.Instance.RestorePurchases();
        }

        public void BuyConsumableItem(IAPurchaseManager.ConsumableProducts consumableProduct) {
            // The handler is attached before the purchase starts, so its result is caught.
            Manager<IAPurchaseManager>.Instance.OnPurchaseConsumableFinished -= OnPurchaseConsumableFinished;
            Manager<IAPurchaseManager>.Instance.OnPurchaseConsumableFinished += OnPurchaseConsumableFinished;
            Manager<IAPurchaseManager>.Instance.BuyConsumable(consumableProduct);
        }

        public void BuyNonConsumableItem(IAPurchaseManager.NonConsumableProducts nonConsumableProducts) {
            Manager<IAPurchaseManager>.Instance.OnPurchaseNonConsumableFinished -= OnPurchaseNonConsumableFinished;
            Manager<IAPurchaseManager>.Instance.OnPurchaseNonConsumableFinished += OnPurchaseNonConsumableFinished;
            // Starts the no-ads purchase; the result comes back in
            // OnPurchaseNonConsumableFinished.
            Manager<IAPurchaseManager>.Instance.BuyNoAds();
        }


        private void OnPurchaseConsumableFinished(IAPurchaseManager.ConsumableProducts product, bool isSucces) {
            Debug.Log("PURCHASING PRODUCT FINISHED: " + product.ToString());
            Debug.Log("PURCHASING PRODUCT FINISHED SUCCESS: " + isSucces);
            // Failed purchases change nothing here.
            if (isSucces) {
                foreach (var data in _itemData) {
                    // Every entry with this product is credited, so two matching entries credit
                    // twice.
                    if (data.consumableProduct == product) {

                        if (data.amountRocoin > 0) {
                            if (OnPurchaseCoinSuccess != null) {
                                OnPurchaseCoinSuccess();
                            }
                            // The animation shows at most 20 icons but the label shows the full
                            // amount; a 1000-coin pack animates 20 icons labelled 1000.
                            UiAnimations.instance.AnimateReceiveItemVertical(
                                    new Vector2(Screen.width / 2, Screen.height / 2),
                                    Mathf.Clamp(data.amountRocoin, 0, RECEIVE_ROCOIN_BONUS_STAR),
                                    UiAnimations.RewardItem.Coins,
                                    data.amountRocoin,
                                    true
                                );
                        }

                        // The item label is built from the amount, e.g. "1000COINSPACK".
                        IncreaseRoboCoins(data.amountRocoin,"IAP", data.amountRocoin+"COINSPACK");
                    }
                }
            }
        }

        private void OnPurchaseNonConsumableFinished(IAPurchaseManager.NonConsumableProducts product, bool isSuccess) {
            // Popups are closed whatever the outcome and whichever product it is.
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
            Debug.Log("ECONOMYMANAGER: OnPurchaseNonConsumableFinished " + isSuccess);

            // Only a successful no-ads purchase changes state; restored purchases come through
            // here too.
            if (product == IAPurchaseManager.NonConsumableProducts.noads && isSuccess) {
                SetNoAdsBought();
            }
        }

        private void OnPurchaseFailed(string productId) {
            Debug.Log("ECONOMYMANAGER: Purchase Failed");
        }

        public void SetNoAdsBought() {
            // Banners and interstitials are switched off for the session, and the stored flag
            // keeps them off at the next init; rewarded videos stay available.
            AdmobManager.DisableBannerPermanently();
            AdmobManager.DisableInterstitialsPermanently();
            UserDataManager.NoAdsBought = true;

            if (OnNoAdsBoughtData != null) {
                OnNoAdsBoughtData();
            }

            // Goes to level selection after listeners have been told.
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }

        public void RejectNoAdsBought() {
            // Clears only the stored flag; this does not switch the AdMob disabling from
            // SetNoAdsBought back on.
            UserDataManager.NoAdsBought = false;
        }

        public void TestPurchaseCoins(int amount) {
            // Credits the coins at once with fixed labels, then plays the same animation as a real
            // purchase, with 30 icons.
            IncreaseRoboCoins(amount, "Game", "TestPurchase");
                                                                    UiAnimations.instance.AnimateReceiveItemVertical(
                                        new Vector2(Screen.width / 2, Screen.height / 2),
                                        30,
                                        UiAnimations.RewardItem.Coins,
                                        amount,
                                        true
                                    );
        }
    }
}
