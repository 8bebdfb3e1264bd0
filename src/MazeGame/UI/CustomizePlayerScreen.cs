/*
 * Builds the skin selection screen: one preview per skin from SkinManager under the scroll
 * content, a large player image, a rarity badge and one of three action buttons. Awake builds the
 * previews once. Each OnEnable adds previews for any newly listed skins, marks the equipped skin,
 * draws it large and scrolls to it. A preview click runs SelectSkin, which plays the swap
 * animation and picks the buy, equip or equipped button; the buy and equip buttons lead to BuySkin
 * and EquipSkin. SelectSkin and EquipSkin index _shownSkins with _currentShownSkin and
 * _currentEquipedSkin, so they rely on ShowCurrentPlayer having set both ids during OnEnable.
 */
using System.Collections.Generic;

using DG.Tweening;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class CustomizePlayerScreen : ScreenBase
    {
        private const float ANIMATION_TIME_MOVE = 0.35f;
        private const float ANIMATION_TIME_EYE_BLINK = 2f;

        [SerializeField] private Transform _content = null;
        [SerializeField] private ScrollRect _scrollRect = null;

        [SerializeField] private Image _playerBaseImage = null;
        [SerializeField] private Image _playerSocketImage = null;
        [SerializeField] private Image _playerEyeImage = null;

        [SerializeField] private TMPro.TextMeshProUGUI _titleName = null;
        [SerializeField] private Image _normalType = null;
        [SerializeField] private GameObject _bonusType = null;

        [SerializeField] private GameObject _buySkinButton = null;
        [SerializeField] private GameObject _equipSkinButton = null;
        [SerializeField] private GameObject _equipedButton = null;

        [SerializeField] private ParticleSystem _equipSkinParticle = null;

        [SerializeField] private ZaltevikAnimation _zaltevikAnimation = null;

        /// <summary>
        /// _currentEquipedSkin is the id SkinManager reports as current. _currentShownSkin is the
        /// id drawn on the large image, and it differs from the equipped id after another preview
        /// is clicked.
        /// </summary>
        private string _currentEquipedSkin = null;
        private string _currentShownSkin = null;
        /// <summary>
        /// Keyed by skin id, with each value a preview instantiated under _content. ShowSkins
        /// replaces it, UpdateSkins adds only ids it lacks, and ResetSkins clears it.
        /// </summary>
        private Dictionary<string, SkinPreview> _shownSkins = new Dictionary<string, SkinPreview>();

        /// <summary>
        /// Awake runs once, so the previews are created here a single time; OnEnable, which runs on
        /// every show, only tops the list up.
        /// </summary>
        private void Awake()
        {
            ShowSkins();
        }

        private void OnEnable()
        {
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OpenSkins);
            UpdateSkins();
            // Runs after UpdateSkins so the equipped id is already a key in _shownSkins when
            // ShowCurrentPlayer indexes it.
            ShowCurrentPlayer();

            // Clears every selection highlight left from the last visit, so only the equipped
            // marks stay visible on reopen.
            foreach (KeyValuePair<string, SkinPreview> kv in _shownSkins)
            {
                kv.Value.DeSelect();
            }
        }

        public void BtnSelectSkin(SkinPreview skinPreview)
        {
            SelectSkin(skinPreview);
        }

        public void BtnEquipSkin()
        {
            EquipSkin();
        }

        public void BtnBuySkin()
        {
            BuySkin();
        }

        public void BtnShowExtraBonusSkinsPopUp()
        {
            Manager<MenuManager>.Instance.ShowPopUp(Util.Extensions.PopUpType.ExtraBonusSkins, true);
        }

        private void ShowBuySkinButton(int price)
        {
            _equipedButton.SetActive(false);
            _equipSkinButton.SetActive(false);
            _buySkinButton.SetActive(true);

            // The price label is the first child of the button's second child, so the prefab
            // hierarchy must keep that shape; a price of 500 shows as "500".
            _buySkinButton.transform.GetChild(1).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = price.ToString();
        }

        private void ShowEquipSkinButton()
        {
            _equipedButton.SetActive(false);
            _equipSkinButton.SetActive(true);
            _buySkinButton.SetActive(false);
        }

        private void ShowEquipedButton()
        {
            _equipedButton.SetActive(true);
            _equipSkinButton.SetActive(false);
            _buySkinButton.SetActive(false);
        }

        /// <summary>
        /// Adds previews only for skin ids not yet in _shownSkins, leaving existing ones in place.
        /// </summary>
        private void UpdateSkins()
        {
            List<SkinData> skins = Manager<SkinManager>.Instance.GetAllSkins();

            foreach (KeyValuePair<string, SkinPreview> kv in _shownSkins)
            {
                // Each bonus preview is moved to sibling index 1 in turn, so with several bonus
                // skins the last one visited ends up first after index 0.
                if (kv.Value.Type == SkinType.BONUS)
                {
                    kv.Value.gameObject.transform.SetSiblingIndex(1);
                }
            }

            foreach (SkinData skin in skins)
            {
                if (!_shownSkins.ContainsKey(skin.Id))
                {
                    GameObject newSkinPreview = Instantiate(Resources.Load<GameObject>("Prefabs/MazeGamePrefabs/UI/Skin"));

                    SkinPreview preview = newSkinPreview.GetComponent<SkinPreview>();
                    preview.SetSkin(skin);
                    // Skins added here are always shown unlocked, with no IsSkinUnlocked check,
                    // unlike ShowSkins.
                    preview.Unlock();

                    // SetParent with one argument keeps the world position and scale, so the local
                    // scale is reset to 1 to undo any rescaling from the canvas.
                    newSkinPreview.transform.SetParent(_content);
                    newSkinPreview.transform.localScale = new Vector3(1f, 1f, 1f);

                    // The lambda captures this iteration's preview, so each button reports its own
                    // preview.
                    newSkinPreview.GetComponent<Button>().onClick.AddListener(() => BtnSelectSkin(preview));

                    _shownSkins.Add(preview.Id, preview);
                }
            }
        }

        private void SelectSkin(SkinPreview skinPreview)
        {
            // Clicking the skin already on the large image does nothing, so the swap animation is
            // not restarted.
            if (skinPreview.Id == _currentShownSkin)
            {
                return;
            }

            _shownSkins[_currentShownSkin].DeSelect();

            CustomizePlayer(skinPreview.Data, true);

            // Selecting the equipped skin shows the equipped button and no selection highlight,
            // since its equipped marks already stand out.
            if (skinPreview.Id == _currentEquipedSkin)
            {

                ShowEquipedButton();
            }
            else
            {
                skinPreview.Select();

                if (Manager<SkinManager>.Instance.IsSkinUnlocked(skinPreview.Id))
                {
                    ShowEquipSkinButton();
                }
                else
                {
                    // Locked skins show a price from EconomyManager that depends only on the skin
                    // type, not on the individual skin.
                    ShowBuySkinButton(Manager<EconomyManager>.Instance.GetPriceOfSkinType(skinPreview.Type));
                }
            }
        }

        /// <summary>
        /// Equips whatever skin is on the large image. The old preview is de-equipped before the id
        /// changes, so when both ids match, DeEquip is followed by Equip and the marks stay on.
        /// </summary>
        public void EquipSkin()
        {
            _shownSkins[_currentEquipedSkin].DeEquip();
            _shownSkins[_currentShownSkin].DeSelect();

            Manager<SkinManager>.Instance.SetCurrentSkin(_currentShownSkin);
            ShowEquipedButton();

            _currentEquipedSkin = _currentShownSkin;
            _shownSkins[_currentEquipedSkin].Equip();
            // MainModule is a struct that forwards to the particle system, so writing startColor
            // through the local copy still takes effect.
            ParticleSystem.MainModule settings = _equipSkinParticle.main;
            settings.startColor = _playerEyeImage.color;
            _equipSkinParticle.Play();
        }

        public void BuySkin()
        {
            // The preview unlocks and the skin is equipped only when SkinManager reports the
            // unlock succeeded; otherwise the screen is left as it was.
            if (Manager<SkinManager>.Instance.UnlockSkin(_currentShownSkin))
            {
                _shownSkins[_currentShownSkin].Unlock();
                EquipSkin();
            }
        }

        private void ShowSkins()
        {
            // Replaces the dictionary outright, so it must run only when _content holds no
            // previews, as in Awake and after ResetSkins destroys them.
            _shownSkins = new Dictionary<string, SkinPreview>();
            List<SkinData> skins = Manager<SkinManager>.Instance.GetAllSkins();

            foreach (SkinData skin in skins)
            {
                GameObject newSkinPreview = Instantiate(Resources.Load<GameObject>("Prefabs/MazeGamePrefabs/UI/Skin"));
                SkinPreview preview = newSkinPreview.GetComponent<SkinPreview>();

                newSkinPreview.transform.SetParent(_content);
                newSkinPreview.transform.localScale = new Vector3(1f, 1f, 1f);

                newSkinPreview.GetComponent<Button>().onClick.AddListener(() => BtnSelectSkin(preview));

                preview.SetSkin(skin);

                // Previews start with their locked overlay and lose it only for skins SkinManager
                // reports as unlocked.
                if (Manager<SkinManager>.Instance.IsSkinUnlocked(skin.Id))
                {
                    preview.Unlock();
                }

                _shownSkins.Add(preview.Id, preview);
            }
        }

        /// <summary>
        /// When newPreview is false the skin is applied at once, with no animation. When it is
        /// true, ZaltevikAnimation swaps the parts over its tweens. Either way, this sets
        /// _currentShownSkin.
        /// </summary>
        private void CustomizePlayer(SkinData playerSkinData, bool newPreview)
        {
            if (!newPreview)
            {
                _playerBaseImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.BaseSprite,
                    SkinManager.SpriteResolution.HIRES);
                _playerBaseImage.SetNativeSize();
                _playerSocketImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.SocketSprite,
                    SkinManager.SpriteResolution.HIRES);
                _playerSocketImage.SetNativeSize();
                _playerEyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.EyeSprite,
                    SkinManager.SpriteResolution.HIRES);
                _playerEyeImage.SetNativeSize();

                // The stored colours lack the leading "#" that TryParseHtmlString needs, so
                // "FF0000" becomes "#FF0000", which is red.
                ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.BaseColor, out Color colorBase);
                ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.SocketColor, out Color colorSocket);
                ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.EyeColor, out Color colorEye);

                _playerBaseImage.color = colorBase;
                _playerSocketImage.color = colorSocket;
                _playerEyeImage.color = colorEye;
            }
            else
            {
                _zaltevikAnimation.AnimateToNewSkin(playerSkinData);
            }

            _titleName.text = playerSkinData.Id;

            // Common, rare and legendary skins share one badge image with a different sprite;
            // bonus skins hide it and show a separate object.
            switch (playerSkinData.Type)
            {
                case SkinType.COMMON:
                    _bonusType.SetActive(false);
                    _normalType.gameObject.SetActive(true);
                    _normalType.sprite = Manager<SkinManager>.Instance.CommonTypeSprite;
                    break;
                case SkinType.RARE:
                    _bonusType.SetActive(false);
                    _normalType.gameObject.SetActive(true);
                    _normalType.sprite = Manager<SkinManager>.Instance.RareTypeSprite;
                    break;
                case SkinType.LEGENDARY:
                    _bonusType.SetActive(false);
                    _normalType.gameObject.SetActive(true);
                    _normalType.sprite = Manager<SkinManager>.Instance.LegendaryTypeSprite;
                    break;

                case SkinType.BONUS:
                    _normalType.gameObject.SetActive(false);
                    _bonusType.SetActive(true);
                    break;
            }

            _currentShownSkin = playerSkinData.Id;
        }

        private void ShowCurrentPlayer()
        {
            SkinData playerBaseSkin = Manager<SkinManager>.Instance.GetCurrentSkin();

            // On the first show the equipped id is still null, so there is no previous preview to
            // de-equip.
            if (!string.IsNullOrEmpty(_currentEquipedSkin) && _shownSkins.ContainsKey(_currentEquipedSkin))
            {
                _shownSkins[_currentEquipedSkin].DeEquip();
            }

            _currentEquipedSkin = playerBaseSkin.Id;
            _shownSkins[_currentEquipedSkin].Equip();

            // The equipped skin is drawn at once with no animation; this also sets
            // _currentShownSkin to the equipped id.
            CustomizePlayer(playerBaseSkin, false);

            // Forces layout so the previews have their final sizes and positions before
            // CenterOnItem reads the item's rect.
            Canvas.ForceUpdateCanvases();

            float normalizePos = _scrollRect.GetComponent<ContentSizeChanged>().CenterOnItem(_shownSkins[_currentEquipedSkin].GetComponent<RectTransform>()).x;
            // Scrolls over 0.2 s to the horizontal position ContentSizeChanged gives for the
            // equipped preview.
            _scrollRect.DOHorizontalNormalizedPos(normalizePos, 0.2f).SetEase(Ease.Linear);
        }

        public void ResetSkins()
        {
            // Destroy takes effect at the end of the frame, so the old previews still exist while
            // ShowSkins adds the new ones below.
            foreach (RectTransform child in _content)
            {
                Destroy(child.gameObject);
            }

            _shownSkins.Clear();
            // SkinManager is reinitialised before ShowSkins so the rebuilt list reads its fresh
            // skin and unlock state.
            Manager<SkinManager>.Instance.InitializeSkins();
            ShowSkins();
        }
    }
}
