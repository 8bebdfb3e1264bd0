/*
 * Drives the bar at the top of the screen. It shows the RoCoin balance and the star count, and its
 * title, back and menu buttons change with the current screen. Awake and InitializeStarData
 * subscribe to economy and star events so the numbers update on their own. Shop requests check for
 * a network connection and then open the shop popup or an error message. After a level, it credits
 * coins and flies coin images toward the bar's coin icon.
 */
using DG.Tweening;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class InfoTopBar : MonoBehaviour
    {
        #region SerializedFields

        [SerializeField]
        private TextMeshProUGUI _txtTitle = null;

        [SerializeField]
        private TextMeshProUGUI _txtAmountCurrency = null;

        [SerializeField]
        private TextMeshProUGUI _textStarAmount = null;

        [SerializeField]
        private Button _btnTopLeftMenu = null;

        [SerializeField]
        private Button _btnTopLeftBack = null;

        [SerializeField]
        private Image _imgCoin = null;

        [SerializeField]
        private GameObject[] _itemsTopBar;

        [SerializeField]
        private TextMeshProUGUI _textCoinReceive;

        #endregion SerializedFields

        #region Fields

        /// <summary>
        /// The highest star count shown after the slash, set in InitializeStarData from the size of
        /// world 1.
        /// </summary>
        int maxStars;

        #endregion Fields

        #region Enumerations

        /// <summary>
        /// Stores the item type last chosen in CheckToOpenShop, which OnStoreInitSuccess reads.
        /// </summary>
        private ShopItemType _currentShopItem;

        #endregion Enumerations

        #region MonoBehaviour Methods

        #region Awake

        /// <summary>
        /// Centres both counters, shows the saved RoCoin amount, and subscribes to RoCoin changes
        /// so the counter follows every later change.
        /// </summary>
        private void Awake()
        {
            _textStarAmount.alignment = TextAlignmentOptions.Center;
            _txtAmountCurrency.alignment = TextAlignmentOptions.Center;
            SetCurrencyTopBar(UserDataManager.RocoinAmount, 0);
            Manager<EconomyManager>.Instance.OnChangeRoCoinData += SetCurrencyTopBar;
        }

        #endregion Awake
        #endregion MonoBehaviour Methods

        #region Public Methods

        /// <summary>
        /// Allows three stars per level in world 1; for example, 20 levels give a maximum of 60. It
        /// then draws the count and subscribes to star changes.
        /// </summary>
        public void InitializeStarData()
        {
            maxStars = Manager<WorldLevelDefinitionManager>.Instance.GetNumberOfLevelsInWorld(1) * 3;
            SetStarAmountTopBar();
            Manager<StarManager>.Instance.OnChangeStarData += SetStarAmountTopBar;
        }

        /// <summary>
        /// Shows 200 RoCoins and subscribes SetCurrencyTopBar to RoCoin changes.
        /// </summary>
        public void ResetProgress()
        {
            SetCurrencyTopBar(200, 0);
            Manager<EconomyManager>.Instance.OnChangeRoCoinData += SetCurrencyTopBar;
        }

        /// <summary>
        /// Its parameters match the RoCoin change event, but only newValue is shown; the other
        /// values are ignored.
        /// </summary>
        public void SetCurrencyTopBar(int newValue, int addedValue, bool isIncreased = false, string sourceOrSink = null, string item = null)
        {
            _txtAmountCurrency.text = newValue.ToString();
        }

        public void SetStarAmountTopBar()
        {
            // Writes the received stars over the maximum, for example "45/60".
            _textStarAmount.text = Manager<StarManager>.Instance.GetAllReceivedStars() + "/" + maxStars;
        }

        public void BtnTopLeftMenuShowSettings()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Settings);
        }

        public void BtnTopLeftExit()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }

        public void BtnTopLeftMenuShowOptions()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Settings);
        }

        public void BtnTopLeftBack()
        {
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        public void BtnCurrencyShop()
        {
            OpenCurrencyShop();
        }

        public void BtnBatteryShop()
        {
            BatteryShopPopUp();
        }

        #endregion Public Methods

        #region Private Methods

        private void OpenCurrencyShop()
        {
            CheckToOpenShop(ShopItemType.RoCoins);
        }

        private void BatteryShopPopUp()
        {
            CheckToOpenShop(ShopItemType.Batteries);
        }

        /// <summary>
        /// Stores the requested item type and checks for a network connection. With none, an error
        /// popup with the no-internet message is shown; otherwise the shop popup opens with
        /// PurchaseType.NONE.
        /// </summary>
        private void CheckToOpenShop(ShopItemType type)
        {
            _currentShopItem = type;

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.NOINTERNET);
            }
            else
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Shop);

                if (type.Equals(ShopItemType.RoCoins))
                {
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
                }
                else
                {
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
                }
            }
        }

        /// <summary>
        /// Store setup callback: on success it opens the shop popup, and on failure it shows the
        /// error popup with the shop items message.
        /// </summary>
        private void OnStoreInitSuccess(bool success)
        {
            if (success)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Shop);

                if (_currentShopItem.Equals(ShopItemType.RoCoins))
                {
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
                }
                else if (_currentShopItem.Equals(ShopItemType.RoCoins))
                {
                    Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
                }
            }
            else
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.SHOPITEMS);
            }
        }

        /// <summary>
        /// Rebuilds the bar for a screen type. Every call starts from a clean state, and only the
        /// switch below turns on the buttons and sets the title a screen needs. Screen types
        /// without a case keep both buttons hidden and no title.
        /// </summary>
        public void InitializeTopBar(ScreenType type)
        {
            string title = "";

            TurnOnItemsTopBar();

            // Hiding both buttons and removing their listeners first stops handlers from piling up
            // over repeated calls.
            _btnTopLeftBack.gameObject.SetActive(false);
            _btnTopLeftMenu.gameObject.SetActive(false);

            _btnTopLeftBack.onClick.RemoveAllListeners();
            _btnTopLeftMenu.onClick.RemoveAllListeners();

            switch (type)
            {
                case ScreenType.TestLevelSelection:
                    {
                        title = "World " + Manager<LevelManager>.Instance.CurrentTestWorldName;

                        _btnTopLeftBack.gameObject.SetActive(true);
                        _btnTopLeftBack.onClick.AddListener(() => BtnTopLeftExit());
                    }
                    break;
                case ScreenType.LevelSelection:
                    {
                        _btnTopLeftMenu.gameObject.SetActive(true);
                        _btnTopLeftMenu.onClick.AddListener(() => BtnTopLeftMenuShowSettings());
                    }
                    break;
                case ScreenType.InGame:
                    // Tutorial levels get the "Tutorial" title and have all top bar items turned
                    // off. Any other level, or no active level, shows the menu button instead.
                    if (Manager<LevelManager>.Instance.CurrentActiveLevel == null || !Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.IsTutorial)
                    {

                        _btnTopLeftMenu.gameObject.SetActive(true);
                        _btnTopLeftMenu.onClick.AddListener(() => BtnTopLeftMenuShowOptions());
                    }
                    else
                    {
                        title = "Tutorial";

                        TurnOffItemsTopBar();
                    }
                    break;
                case ScreenType.LevelCompleted:
                    {
                        title = "Good Job!";
                    }
                    break;
                case ScreenType.ReceiveReward:
                    {
                        title = "Chest opening!";
                        _btnTopLeftBack.gameObject.SetActive(false);
                    }
                    break;
                case ScreenType.LevelFailed:
                    {
                        _btnTopLeftBack.gameObject.SetActive(true);
                        _btnTopLeftBack.onClick.AddListener(() => BtnTopLeftBack());
                    }
                    break;
                case ScreenType.Shop:
                    {
                        title = "Shop";
                        _btnTopLeftBack.gameObject.SetActive(true);
                        _btnTopLeftBack.onClick.AddListener(() => BtnTopLeftBack());
                    }
                    break;
                case ScreenType.CustomizePlayer:
                    {
                        title = "Make me pretty";
                        _btnTopLeftBack.gameObject.SetActive(true);
                        _btnTopLeftBack.onClick.AddListener(() => BtnTopLeftExit());
                    }
                    break;
            }

            // An empty title hides the whole title holder; any other title is written into it
            // and the holder is turned back on.
            if (title == "")
            {
                _txtTitle.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _txtTitle.text = title;
                _txtTitle.transform.parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Turns off every GameObject in _itemsTopBar; TurnOnItemsTopBar below turns them all back
        /// on.
        /// </summary>
        private void TurnOffItemsTopBar()
        {
            foreach (GameObject item in _itemsTopBar)
            {
                item.SetActive(false);
            }
        }

        private void TurnOnItemsTopBar()
        {
            foreach (GameObject item in _itemsTopBar)
            {
                item.SetActive(true);
            }
        }

        /// <summary>
        /// Credits the whole-number part of amount in one call, then starts one coin animation per
        /// loop step, each with its own random flight time.
        /// </summary>
        public void ReceiveCoinsLevelCompleted(Vector3 positionFrom, float amount)
        {
            if (amount > 0)
            {
                Manager<EconomyManager>.Instance.IncreaseRoboCoins((int)amount, "Game", "LevelCompleted");
            }

            for (int i = 0; i < amount; i++)
            {
                float rndTime = Random.Range(0.4f, 0.8f);
                StartCoroutine(WaitForCoinSend(positionFrom, rndTime));
            }
        }

        /// <summary>
        /// Waits for 0.8 seconds minus the flight time and then flies the coin for rndTime, so
        /// every coin lands about 0.8 seconds after the call. For example, rndTime 0.5 waits 0.3
        /// and then flies for 0.5.
        /// </summary>
        private System.Collections.IEnumerator WaitForCoinSend(Vector3 pos, float rndTime)
        {
            yield return new WaitForSeconds(0.8f - rndTime);
            Image tempCoin = Instantiate(_imgCoin, transform, true);
            // The coin starts at scale zero, then grows to 1.5 over the first half of its flight
            // and settles to 1 over the second half.
            tempCoin.transform.DOScale(0f, 0f);
            tempCoin.transform.position = pos;
            // The integer Range overload gives a jump height from -100 to 99, so a negative value
            // makes the arc bend the other way.
            float jumpPower = Random.Range(-100, 100);
            tempCoin.transform.DOScale(1.5f, rndTime / 2).OnComplete(() =>
            {
                tempCoin.transform.DOScale(1f, rndTime / 2);
            });
            tempCoin.transform.DOJump(_imgCoin.transform.position, jumpPower, 1, rndTime).OnComplete(() =>
            {
                Destroy(tempCoin);
            });
        }

        /// <summary>
        /// Reacts only to the Coins setting and ignores any other integer setting.
        /// </summary>
        public void SetCurrencyAtTopBar(PlayerSettingsManager.IntSetting intSetting, int value)
        {
            if (intSetting.Equals(PlayerSettingsManager.IntSetting.Coins))
            {
                _txtAmountCurrency.text = value.ToString();
            }
        }

        #endregion Private Methods
    }
}
