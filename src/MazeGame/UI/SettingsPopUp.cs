/*
 * Drives the settings pop-up, whose buttons change depending on whether it was opened over a
 * running level or from a menu screen. OnEnable picks the in-game or menu button set, pauses an
 * active level, syncs the mute icon and sets the share label; OnDisable and ClosePopUp lift that
 * pause again. A shared _canInteract flag, reset on every enable, lets the customize, shop,
 * remove-ads and close buttons act only once per showing, while sound, rate-us and Facebook leave
 * it set. Most actions call ClosePopUp first, which steps back through MenuManager's screen flow
 * before the next screen or manager call runs.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MazeGame.Util.Logging;

namespace MazeGame.UI
{
    public class SettingsPopUp : MonoBehaviour
    {
        [SerializeField] private RectTransform PanelToMove;

        [SerializeField] private LevelSelectionScreen _levelSelectionScreen;
        [SerializeField] private Image _muteIcon;

        [SerializeField] private Sprite _soundMuted;
        [SerializeField] private Sprite _soundUnMuted;
        [SerializeField] private GameObject _quitLevel;
        [SerializeField] private GameObject _rateUs;
        [SerializeField] private Transform _shareButton;
        [SerializeField] private Button _facebookButton;

        private const float MOVE_TWEEN_TIME = 0.2f;

        /// <summary>
        /// Cleared by the one-shot buttons so a double tap cannot open a second screen or start a
        /// second purchase; only OnEnable sets it back to true.
        /// </summary>
        private bool _canInteract = true;

        public void OnEnable()
        {
            // The Facebook button is disabled on every enable, and nothing in this class turns it
            // back on.
            _facebookButton.interactable = false;
            // The current screen decides the layout: InGame shows Quit Level, hides Rate Us and
            // pauses the level, while any other screen does the reverse without pausing.
            if (Manager<MenuManager>.Instance.GetCurrentScreenInfo().Type == ScreenType.InGame)
            {
                SetIngameOptions();
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(true);
            }
            else
            {
                SetNormalOptions();
            }

            // The mute icon is optional in the scene, so its sprite is only synced when one is
            // assigned.
            if (_muteIcon != null)
            {
                SetCorrectIconSoundButton();
            }

            _canInteract = true;

            SetSharingButton();
        }

        private void OnDisable()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                {
                    Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
                }
            }
        }

        private void SetIngameOptions()
        {
            _rateUs.SetActive(false);
            _quitLevel.SetActive(true);
        }

        private void SetNormalOptions()
        {
            _rateUs.SetActive(true);
            _quitLevel.SetActive(false);
        }

        public void BtnSupport()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.ContactUs);
        }

        public void BtnQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// A level still in progress is ended as a quit before the customize screen opens, so the
        /// player leaves the level rather than returning to it paused.
        /// </summary>
        public void BtnCustomizeZalteVik()
        {
            if (_canInteract == true)
            {
                _canInteract = false;

                if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
                {
                    if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                    {
                        Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
                        DOTween.KillAll();
                        Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);
                    }
                }

                OpenCustomizePlayer();
            }
        }


        /// <summary>
        /// Unlike most buttons this one ignores _canInteract. The play mode is read after EndLevel,
        /// so EndLevel must leave CurrentActiveLevel assigned; a test-level run returns to
        /// TestLevelSelection, any other mode to LevelSelection with its buttons refreshed.
        /// </summary>
        public void BtnQuitLevel()
        {
            ClosePopUp();
            Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);

            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == Core.ActiveLevel.LevelPlayMode.TestLevel)
            {
                Manager<MenuManager>.Instance.ShowScreen(ScreenType.TestLevelSelection);
            }
            else
            {
                Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
                Manager<LevelManager>.Instance.GoBackToLevelSelectionUpdateButtons();
            }
        }

        public void BtnShop()
        {
            if (_canInteract == true)
            {
                _canInteract = false;
                OpenShop();
            }
        }

        /// <summary>
        /// Does not clear _canInteract, so the sound can be toggled any number of times while the
        /// pop-up is open.
        /// </summary>
        public void BtnToggleSound()
        {
            if (_canInteract == true)
            {
                ToggleSound();
            }
        }

        public void BtnRateUs()
        {
            if (_canInteract == true)
            {
                ClosePopUp();
                Application.OpenURL("market://details?id=" + Application.identifier);
            }
        }

        public void BtnFacebook()
        {
            if (_canInteract)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Facebook);
            }
        }

        public void BtnRemoveAds()
        {
            if (_canInteract == true)
            {
                _canInteract = false;
                BuyNoAds();
            }
        }

        public void BtnClose()
        {
            if (_canInteract == true)
            {
                if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
                {
                    // Besides unpausing, a level being played also gets player movement re-enabled
                    // before the pop-up closes.
                    if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                    {
                        Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
                        Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                    }
                }

                _canInteract = false;
                ClosePopUp();
            }
        }

        void SetSharingButton()
        {
            // With a positive share reward, the translated label is formatted with the coin count
            // as its first argument; with zero or less, the plain localization term is set on the
            // Localize component instead.
            if (Manager<ShareManager>.Instance.GetCoinsForSharingApp() > 0)
            {
                _shareButton.GetComponent<TMPro.TextMeshProUGUI>().text = string.Format(I2.Loc.LocalizationManager.GetTranslation("btnShareWithFriendsForCoins"), Manager<ShareManager>.Instance.GetCoinsForSharingApp());
            }
            else
            {
                _shareButton.GetComponent<I2.Loc.Localize>().Term = "btnShareWithFriends";
            }
        }

        private void OnSharingResult(bool isSuccess, int amountAdded)
        {
            // Unsubscribes first, so each BtnShareAppToFriends press is handled at most once; a
            // failed share only unsubscribes and leaves the pop-up open.
            ShareManager.OnSharingResult -= OnSharingResult;
            if (isSuccess)
            {
                SetSharingButton();
                if (amountAdded > 0)
                {
                    // The icon count is clamped to 0..20 while the real amount is passed
                    // separately, e.g. 50 coins animate 20 icons but report 50.
                    UiAnimations.instance.AnimateReceiveItemVertical(new Vector2(Screen.width / 2, Screen.height / 2), Mathf.Clamp(amountAdded, 0, 20), UiAnimations.RewardItem.Coins, amountAdded);
                }

                // BtnClose only closes if _canInteract is still true, so after another one-shot
                // button was used this share result leaves the pop-up open.
                BtnClose();
            }
        }


        public void BtnShareAppToFriends()
        {
            // The handler is attached to the static event before ShareApp is called, so a result
            // raised during that call is not missed.
            ShareManager.OnSharingResult += OnSharingResult;
            Manager<ShareManager>.Instance.ShareApp();
        }

        public void BtnResetProgress()
        {
            ResetProgress();
        }

        public void BtnUnlockAllLevels()
        {
            UnLockAllLevels();
        }



        private void OpenCustomizePlayer()
        {
            ClosePopUp();
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.CustomizePlayer);
        }

        private void UnLockAllLevels()
        {
            UserDataManager.MaximumUnlockedLevel = Manager<WorldLevelDefinitionManager>.Instance.GetNumberOfLevelsInWorld(Manager<WorldLevelDefinitionManager>.Instance.GetNumberOfWorlds());
            Manager<StarManager>.Instance.GetAllStars();
        }

        private void ToggleSound()
        {
            // AudioManager flips the setting; the icon is then re-read from
            // UserDataManager.SoundMuted so it shows the stored value.
            Manager<AudioManager>.Instance.ToggleSound();
            SetCorrectIconSoundButton();
        }

        private void SetCorrectIconSoundButton()
        {
            if (System.Convert.ToBoolean(UserDataManager.SoundMuted) == true)
            {
                _muteIcon.sprite = _soundMuted;
            }
            else
            {
                _muteIcon.sprite = _soundUnMuted;
            }
        }

        private void ResetProgress()
        {
            // Tweens are killed and the level selection and top bar are cleared before PlayerPrefs
            // is wiped; skins are reset last, once the saved data is gone.
            DOTween.KillAll();

            _levelSelectionScreen.ClearLevelSelection();
            Manager<MenuManager>.Instance.TopBar.ResetProgress();

            PlayerPrefs.DeleteAll();

            Manager<MenuManager>.Instance.GetScreen(ScreenType.CustomizePlayer).GetComponent<CustomizePlayerScreen>().ResetSkins();
        }

        private void OpenShop()
        {
            ClosePopUp();
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Shop);
            // ShowPopUp(Shop) must leave the shop as the current pop-up, because its ShopPopUp is
            // fetched right away; NONE means a coin purchase made from here does not continue into
            // a hint or skip.
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
        }

        private void BuyNoAds()
        {
            Manager<EconomyManager>.Instance.BuyNonConsumableItem(IAPurchaseManager.NonConsumableProducts.noads);
        }

        /// <summary>
        /// Unpauses any active level, whether or not the user is playing it, then steps back in the
        /// screen flow; the callers that end or leave a level call this first.
        /// </summary>
        public void ClosePopUp()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
            }
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        /// <summary>
        /// Fail and complete only act on a level the user is still playing, and the pop-up is
        /// closed first so the level is unpaused before LevelManager finishes it.
        /// </summary>
        public void BtnFailCurrentLevel()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                {
                    FailLevel();
                }
            }

        }

        public void BtnCompleteLevel()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying == true)
                {
                    CompleteLevel();
                }
            }

        }

        private void CompleteLevel()
        {
            ClosePopUp();
            Manager<LevelManager>.Instance.CompleteLevel();
        }

        private void FailLevel()
        {
            ClosePopUp();
            Manager<LevelManager>.Instance.FailLevel();
        }


    }

}
