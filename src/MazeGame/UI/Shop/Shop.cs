/*
 * Shop screen that fills its coin, battery and bundle buttons from the economy manager's item
 * data, sends purchases to it, and grants batteries or coins for rewarded videos. OnEnable turns
 * off the video buttons when offline and refreshes every item button. It also hides the no-ads
 * panel if that purchase exists, or else subscribes so the panel hides when it happens. A video
 * button resets both reward flags, hooks exactly one completion handler plus the shared AdClosed
 * handler, and shows the video. The completion handler grants the reward and sets its flag;
 * AdClosed waits half a second and then, for coins, plays a reward animation.
 */
using General.Extensions;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using EconomyManager = MazeGame.Managers.EconomyManager;

namespace MazeGame.UI.Shop
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Events;

    public class Shop : ScreenBase
    {
        /// <summary>
        /// Tags used to find the price and amount text objects anywhere below each shop button.
        /// </summary>
        private const string TAG_COST_AMOUNT = "CostAmountItem";
        private const string TAG_RECEIVE_AMOUNT = "ReceiveAmountItem";

        [SerializeField]
        private TextMeshProUGUI _rewardVideoBattery;

        [SerializeField]
        private TextMeshProUGUI _rewardVideoCoin;

        [SerializeField]
        private Button _rewardCoinBtn;

        [SerializeField]
        private Button _rewardBatteryBtn;

        [SerializeField]
        private GameObject[] _batterieObjects;

        [SerializeField]
        private GameObject[] _coinObjects;

        [SerializeField]
        private GameObject[] _comboObjects;

        [SerializeField] 
        private GameObject _pnlBuyNoAds;

        /// <summary>
        /// Set by the completion handlers and read after the video closes; both are reset before
        /// each new video.
        /// </summary>
        private bool _isCoinRewardWatchedComplete = false;
        private bool _isBatteryRewardWatchedComplete = false;

        public void OnEnable()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _rewardCoinBtn.interactable = false;
                _rewardBatteryBtn.interactable = false;
            }
            else
            {
                _rewardCoinBtn.interactable = true;
                _rewardBatteryBtn.interactable = true;
            }

            SetInformationButtons();

            if (UserDataManager.NoAdsBought)
                NoAdsBought();
            else
            {
                // Removing before adding keeps a single subscription however often the screen is
                // enabled.
                Manager<EconomyManager>.Instance.OnNoAdsBoughtData -= NoAdsBought;
                Manager<EconomyManager>.Instance.OnNoAdsBoughtData += NoAdsBought;
            }
        }

        private void NoAdsBought()
        {
            _pnlBuyNoAds.SetActive(false);
        }

        /// <summary>
        /// Sets the cost and receive amount for each button in the information panel for each button
        /// </summary>
        public void SetInformationButtons()
        {
            // get all data off items
            var dataItems = Manager<EconomyManager>.Instance.ItemData;

            // Separate counters map the n-th coin item and the n-th battery item to element n of
            // their arrays, so each array needs at least as many entries as there are items of its
            // type.
            int iCounterBattery = 0;
            int iCounterCoin = 0;

            _rewardVideoCoin.text = "+ " + EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO;
            _rewardVideoBattery.text = "+ " + EconomyManager.RECEIVE_BATTERY_REWARDEDVIDEO;

            foreach (EconomyManager.IAPItemData item in dataItems)
            {
                if (item.itemType == ShopItemType.RoCoins)
                {
                    GameObject coinCostText = GetChildWithTag(_coinObjects[iCounterCoin].transform, TAG_COST_AMOUNT);
                    GameObject coinReceiveText =
                        GetChildWithTag(_coinObjects[iCounterCoin].transform, TAG_RECEIVE_AMOUNT);
                    coinCostText.GetComponent<TextMeshProUGUI>().text = Manager<IAPurchaseManager>.Instance.GetStoreItemPrice(item.consumableProduct);
                    coinReceiveText.GetComponent<TextMeshProUGUI>().text = "+" + item.amountRocoin;
                    // Old listeners are cleared because this runs on every enable; without that,
                    // each opening would add another purchase call.
                    _coinObjects[iCounterCoin].GetComponent<Button>().onClick.RemoveAllListeners();
                    // foreach gives each iteration its own item variable, so each button's lambda
                    // buys the item it was built for.
                    _coinObjects[iCounterCoin].GetComponent<Button>().onClick
                        .AddListener(() => BtnBuyItem(item));
                    iCounterCoin++;
                }
                else if (item.itemType == ShopItemType.Batteries)
                {
                    GameObject batteryCostText =
                        GetChildWithTag(_batterieObjects[iCounterBattery].transform, TAG_COST_AMOUNT);
                    GameObject batteryReceiveText = GetChildWithTag(_batterieObjects[iCounterBattery].transform,
                        TAG_RECEIVE_AMOUNT);
                    batteryCostText.GetComponent<TextMeshProUGUI>().text = Manager<IAPurchaseManager>.Instance.GetStoreItemPrice(item.consumableProduct);
                    batteryReceiveText.GetComponent<TextMeshProUGUI>().text = "+" + item.amountBatteries;
                    _batterieObjects[iCounterBattery].GetComponent<Button>().onClick.RemoveAllListeners();
                    _batterieObjects[iCounterBattery].GetComponent<Button>().onClick
                        .AddListener(() => BtnBuyItem(item));
                    iCounterBattery++;
                }
                else if (item.itemType == ShopItemType.Bundle)
                {
                    // Every bundle item writes to the first combo object, so with several bundles
                    // the last one processed sets its texts and listener.
                    GameObject comboCostText = GetChildWithTag(_comboObjects[0].transform, TAG_COST_AMOUNT);
                    GameObject[] comboReceiveText = GetAllChildrenWithTag(_comboObjects[0].transform, TAG_RECEIVE_AMOUNT)
                        .ToArray();
                    comboCostText.GetComponent<TextMeshProUGUI>().text = Manager<IAPurchaseManager>.Instance.GetStoreItemPrice(item.consumableProduct);
                    // Receive texts are used in the order GetAllChildrenWithTag finds them: the
                    // first shows batteries and the second coins, so the bundle needs at least two
                    // tagged descendants.
                    comboReceiveText[0].GetComponent<TextMeshProUGUI>().text =
                        item.amountBatteries + " BATTERIES";
                    comboReceiveText[1].GetComponent<TextMeshProUGUI>().text = item.amountRocoin + " COINS";

                    _comboObjects[0].GetComponent<Button>().onClick.RemoveAllListeners();
                    _comboObjects[0].GetComponent<Button>().onClick
                        .AddListener(() => BtnBuyItem(item));
                }
            }
        }

        /// <summary>
        /// Gets a child who has a certain tag
        /// </summary>
        /// <param name="parent">Target parent to search in</param>
        /// <param name="tagChild">Target tag</param>
        /// <returns>From the parent it will only return one child who has the tag</returns>
        private GameObject GetChildWithTag(Transform parent, string tagChild)
        {
            // Depth-first: a child is checked before its own descendants and the first match in
            // that order is returned; null if nothing below parent has the tag.
            foreach (Transform child in parent)
            {
                if (child.CompareTag(tagChild))
                {
                    return child.gameObject;
                }

                GameObject output = GetChildWithTag(child, tagChild);

                if (output != null)
                {
                    return output;
                }
            }

            return null;
        }

        private List<GameObject> GetAllChildrenWithTag(Transform parent, string tagChild)
        {
            List<GameObject> children = new List<GameObject>();

            foreach (Transform child in parent)
            {
                // Pre-order over all descendants, each object kept once: e.g. tagged A holding
                // tagged B and C gives [A, B, C].
                if (!children.Contains(child.gameObject) && child.CompareTag(tagChild))
                {
                    children.Add(child.gameObject);
                }

                if (child.childCount > 0)
                {
                    List<GameObject> childList = GetAllChildrenWithTag(child, tagChild);

                    foreach (var descendant in childList)
                    {
                        if (!children.Contains(descendant))
                        {
                            children.Add(descendant);
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Buys a product from its police
        /// </summary>
        /// <param name="item"></param>
        public void BtnBuyItem(EconomyManager.IAPItemData item)
        {
            Manager<EconomyManager>.Instance.BuyConsumableItem(item.consumableProduct);
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
        }

        public void BtnWatchAdBatteries()
        {
            _isCoinRewardWatchedComplete = false;
            _isBatteryRewardWatchedComplete = false;

            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            // Both completion handlers are removed first, so only the battery handler is attached
            // when this video completes.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -=
                WatchAdBatteriesCompleted;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -=
                WatchAdCoinCompleted;
                
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted +=
                WatchAdBatteriesCompleted;

            // Remove-then-add keeps AdClosed subscribed once.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -=
                AdClosed;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden +=
                AdClosed;

            // With no video loaded nothing plays, so the handlers just added are removed again.
            if (!Manager<AdvertisingManager>.Instance.isRewardeVideoAvailable())
            {
                Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdBatteriesCompleted;
                Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -= AdClosed;
            }
            Manager<AdvertisingManager>.Instance.ShowRewardedVideo();
        }

        public void BtnWatchAdRocoin()
        {
            _isCoinRewardWatchedComplete = false;
            _isBatteryRewardWatchedComplete = false;

            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            // Same sequence as the battery button, except that the coin completion handler is the
            // one attached.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -=
                WatchAdBatteriesCompleted;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -=
                WatchAdCoinCompleted;

            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted +=
                WatchAdCoinCompleted;

            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -=
                AdClosed;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden +=
                AdClosed;

            // With no video loaded nothing plays, so the handlers just added are removed again.
            if (!Manager<AdvertisingManager>.Instance.isRewardeVideoAvailable())
            {
                Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdCoinCompleted;
                Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -= AdClosed;
            }
            Manager<AdvertisingManager>.Instance.ShowRewardedVideo();
        }

        /// <summary>
        /// Completed the Ad
        /// </summary>
        private void WatchAdBatteriesCompleted()
        {
            // Unsubscribing itself makes the grant happen once per button press.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdBatteriesCompleted;
            // The balances are read before IncreaseBatteries, so they are passed as the values
            // before the reward.
            BuyItemAnalytics(UserDataManager.RocoinAmount, UserDataManager.BatteryAmount, 0, EconomyManager.RECEIVE_BATTERY_REWARDEDVIDEO, 0, true);

            Manager<EconomyManager>.Instance.IncreaseBatteries(EconomyManager.RECEIVE_BATTERY_REWARDEDVIDEO);

            _isBatteryRewardWatchedComplete = true;
        }

        private void WatchAdClosed()
        {

        }

        /// <summary>
        /// Completed the Ad
        /// </summary>
        private void WatchAdCoinCompleted()
        {
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= WatchAdCoinCompleted;
            // The balances are read before IncreaseRoboCoins, so they are the values before the
            // reward.
            BuyItemAnalytics(UserDataManager.RocoinAmount, UserDataManager.BatteryAmount, EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO, 0, 0, true);
            Manager<EconomyManager>.Instance.IncreaseRoboCoins(EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO, "Video", "RewardedVideo");

            _isCoinRewardWatchedComplete = true;
        }

        private void AdClosed()
        {
            // The handler removes itself, so one hide event runs one check.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoHidden -=
                AdClosed;

            // The half-second wait lets a completion event that arrives after the hide event still
            // set its flag before the flag is read.
            StartCoroutine(WaitForCheckRewardVideoComplete());
        }

        private IEnumerator WaitForCheckRewardVideoComplete()
        {
            yield return new WaitForSeconds(0.5f);

            // Only the coin flag leads to an animation. Screen.width / 2 is integer division, so a
            // width of 1081 gives 540.
            if (_isCoinRewardWatchedComplete)
            {
                UiAnimations.instance.AnimateReceiveItemVertical(new Vector2(Screen.width / 2, Screen.height / 2),
                    20, UiAnimations.RewardItem.Coins, EconomyManager.RECEIVE_ROCOIN_REWARDEDVIDEO);
            }
        }

        private void BuyItemAnalytics(int coinsBefore, int batteriesBefore, int coinsBought, int batteriesBought, float cost, bool fromRewardedVideo)
        {
        }
    }
}
