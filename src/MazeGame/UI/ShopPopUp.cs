/*
 * Runs the coin shop pop-up: it pauses an active level while open, builds one buy button per
 * RoCoins entry in EconomyManager.ItemData, and offers a rewarded video, remove-ads and, on iOS
 * and in the editor, a restore button. ShowPopUp must be called once the pop-up is shown, since it
 * records the PurchaseType the shop was opened for and builds the buttons. After a coin purchase
 * during a played level, WaitForShow uses that type to resume the hint or skip flow. Video and
 * purchase results come back through manager events subscribed on each button press.
 */
using I2.Loc;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class ShopPopUp : MonoBehaviour
    {
        /// <summary>
        /// Records what sent the user to the shop: HINT and SKIP resume that purchase once coins
        /// are bought, NONE just re-pauses the level.
        /// </summary>
        public enum PurchaseType
        {
            NONE,
            HINT,
            SKIP
        }

        public void BtnBuyNoAds()
        {
            // The pop-up is closed before the purchase starts; if UserCanInteract is false
            // ClosePopUp returns early but the purchase still begins.
            ClosePopUp();
            Manager<EconomyManager>.Instance.BuyNonConsumableItem(IAPurchaseManager.NonConsumableProducts.noads);
        }

        [SerializeField] private GameObject _pnlHolder;

        [SerializeField] private GameObject _restoreButton;

        [SerializeField] private GameObject _shopItemPrefab;

        [SerializeField] private Transform _buttonTransformHolder;

        [SerializeField] private GameObject _removeAdsButton;

        [SerializeField] private TextMeshProUGUI _txtCostNoAds;

        private List<GameObject> _currentShopItems = new List<GameObject>();

        /// <summary>
        /// Set by the video completion handler and read half a second after the video is hidden to
        /// decide whether to play the coin animation.
        /// </summary>
        private bool _RewardWatchedComplete;

        private PurchaseType _currentPurchaseType;

        [SerializeField]
        private Button _rewardedVideoButton;

        [SerializeField]
        private GameObject _objDisabledOverlayRewardedVideo;

        [SerializeField]
        private EconomyManager.IAPItemData noAdsData;

        private void OnEnable()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(true);
            }

            _removeAdsButton.SetActive(!UserDataManager.NoAdsBought);

            SetRewardVideoButton();
            SetupPlatformSpecificItems();
        }

        private void OnDisable()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
            }
        }

        private void SetupPlatformSpecificItems()
        {
            // Every enable first resets to a 350 high panel with no restore button, then iOS and
            // the editor enlarge it to 450 and show restore, so the layout never carries over from
            // a previous enable.
            _restoreButton.SetActive(false);
            RectTransform rectTransformBackground = _pnlHolder.transform.GetComponent<RectTransform>();
            rectTransformBackground.sizeDelta = new Vector2(rectTransformBackground.sizeDelta.x, 350);

            if (AppSettings.CurrentRunningPlatform == AppSettings.Platform.IOS || AppSettings.CurrentRunningPlatform == AppSettings.Platform.EDITOR)
            {
                RectTransform rect = _pnlHolder.transform.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, 450);

                _restoreButton.SetActive(true);
            }
        }

        private void SetRewardVideoButton()
        {
            if (Manager<AdvertisingManager>.Instance.AllowedToShowRewardedVideo())
            {
                _objDisabledOverlayRewardedVideo.SetActive(false);
                _rewardedVideoButton.interactable = true;
            }
            else
            {
                _objDisabledOverlayRewardedVideo.SetActive(true);
                _rewardedVideoButton.interactable = false;
            }
        }

        public void BtnWatchRewardedVideo()
        {
            _RewardWatchedComplete = false;
            // Removing before adding keeps one subscription even if the button is pressed again
            // before the handlers fire.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdCoinCompleted;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted += WatchAdCoinCompleted;

            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -= AdClosed;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden += AdClosed;

            if (Manager<AdvertisingManager>.Instance.TryShowRewardedVideo() == false)
            {
                // Nothing plays, so the handlers just added are removed again.
                Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdCoinCompleted;
                Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -= AdClosed;
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error);
                // The error pop-up was just shown and is the current one, so both branches set the
                // message on the same object.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.NOINTERNET);
                }
                else
                {
                    Manager<MenuManager>.Instance.GetPopUp(PopUpType.Error).GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.REWARDEDVIDEOFAILED);
                }
            }
        }

        private void AdClosed()
        {
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -= AdClosed;
            // The half-second wait gives the completion callback time to set the flag if it fires
            // after the hidden event.
            StartCoroutine(WaitForCheckRewardVideoComplete());
        }

        private void WatchAdCoinCompleted()
        {
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdCoinCompleted;
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "ShopPopup", "1");
            Manager<EconomyManager>.Instance.IncreaseRoboCoins(EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO, "Video", "RewardedVideo");
            _RewardWatchedComplete = true;
            // Refreshing may disable the button again if AdvertisingManager no longer allows
            // another rewarded video.
            SetRewardVideoButton();
        }

        private IEnumerator WaitForCheckRewardVideoComplete()
        {
            yield return new WaitForSeconds(0.5f);
            if (_RewardWatchedComplete)
            {
                // Always animates 20 coin icons while reporting RECEIVE_ROCOIN_REWARDEDVIDEO as
                // the amount.
                UiAnimations.instance.AnimateReceiveItemVertical(new Vector2(Screen.width / 2, Screen.height / 2), 20, UiAnimations.RewardItem.Coins, EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO);
            }
        }

        public void ShowPopUp(PurchaseType purchaseType = PurchaseType.NONE)
        {
            _currentPurchaseType = purchaseType;
            Debug.Log("from type:" + _currentPurchaseType);

            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OpenShop);

            // Without internet an error pop-up is shown on top and no buy buttons are built.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.NOINTERNET);
                return;
            }

            BuildRoCoinPopUp();
        }


        public void BuildRoCoinPopUp()
        {
            RemoveAllActiveBuyButtons();
            _txtCostNoAds.text = Manager<IAPurchaseManager>.Instance.GetStoreItemPrice(IAPurchaseManager.NonConsumableProducts.noads);


            foreach (var item in Manager<EconomyManager>.Instance.ItemData)
            {
                if (item.itemType == ShopItemType.RoCoins)
                {
                    GameObject newButton = GameObject.Instantiate(_shopItemPrefab, _buttonTransformHolder);
                    newButton.GetComponent<ShopItem>().SetupItem(item);
                    // The lambda captures the per-iteration foreach variable, so each button buys
                    // its own item; only RoCoins items get a button.
                    newButton.GetComponent<Button>().onClick.AddListener(() => BtnBuyItem(item));
                    _currentShopItems.Add(newButton);
                }
            }
        }

        public void BtnBuyItem(EconomyManager.IAPItemData item)
        {
            // PurchaseRocoinSuccess never unsubscribes, so removing first keeps the handler
            // attached once across several purchases.
            Manager<EconomyManager>.Instance.OnPurchaseCoinSuccess -= PurchaseRocoinSuccess;
            Manager<EconomyManager>.Instance.OnPurchaseCoinSuccess += PurchaseRocoinSuccess;

            Manager<EconomyManager>.Instance.BuyConsumableItem(item.consumableProduct);
        }


        public void PurchaseRocoinSuccess()
        {
            // Outside a level being played, a successful purchase does nothing here.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                {
                    // Input is blocked and the level unpaused during the wait; because ClosePopUp
                    // returns early while UserCanInteract is false, the shop cannot be closed
                    // until WaitForShow ends.
                    Manager<MenuManager>.Instance.UserCanInteract = false;
                    Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
                    StartCoroutine(WaitForShow());
                }
            }
        }

        private IEnumerator WaitForShow()
        {
            // WaitForSecondsRealtime counts unscaled time, so the delay runs out even when the
            // time scale is zero.
            yield return new WaitForSecondsRealtime(1.7f);
            switch (_currentPurchaseType)
            {
                case PurchaseType.HINT:
                    Manager<MenuManager>.Instance.ShowPopUp(PopUpType.CoinOrReward);
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().BtnBuyVideoHint();
                    break;
                case PurchaseType.SKIP:
                    Manager<MenuManager>.Instance.ShowPopUp(PopUpType.CoinOrReward);
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().BtnBuySkip();
                    break;
                case PurchaseType.NONE:
                    // NONE pauses the level again, since the shop is still open over it.
                    Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(true);
                    break;
            }
            Manager<MenuManager>.Instance.UserCanInteract = true;
        }

        public void BtnShopItem(int amountBatteries, int amountRocoins, float cost)
        {
            // Grants the amounts directly through EconomyManager without any store purchase.
            Manager<EconomyManager>.Instance.IncreaseBatteries(amountBatteries);
            Manager<EconomyManager>.Instance.IncreaseRoboCoins(amountRocoins, "Unknown", "Unknown find me");
        }

        public void BtnClosePopUp()
        {
            ClosePopUp();
        }

        private void ClosePopUp()
        {
            if (Manager<MenuManager>.Instance.UserCanInteract == false)
            {
                return;
            }

            // Only buttons tracked in _currentShopItems are destroyed here before stepping back in
            // the screen flow.
            foreach (var item in _currentShopItems)
            {
                Destroy(item);
            }

            _currentShopItems.Clear();
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        private void RemoveAllActiveBuyButtons()
        {
            // Every child of the holder is destroyed, including any not tracked in the list;
            // Destroy takes effect at the end of the frame, so the children are still there while
            // the loop walks them.
            _currentShopItems.Clear();

            foreach (Transform child in _buttonTransformHolder)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
