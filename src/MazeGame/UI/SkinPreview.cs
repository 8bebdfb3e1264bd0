/*
 * Draws one skin as a small tile with mid-resolution sprites, tinted colours and a rarity badge,
 * and toggles its lock, selection and equipped overlays. SetSkin must run first, since it stores
 * the Id, Type and Data that CustomizePlayerScreen uses to key and query each tile. The lock,
 * selection and equipped overlays are independent, so one tile can be selected while still locked.
 */
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class SkinPreview : MonoBehaviour
    {
        [SerializeField] private Image _baseImage = null;
        [SerializeField] private Image _socketImage = null;
        [SerializeField] private Image _eyeImage = null;
        [SerializeField] private GameObject _equipedBorderImage = null;
        [SerializeField] private GameObject _equipedCheckmarkImage = null;

        [SerializeField] private GameObject _selectedImage = null;

        [SerializeField] private GameObject _lockedImage = null;
        [SerializeField] private Image _normalType = null;
        [SerializeField] private GameObject _bonusType = null;

        /// <summary>
        /// Set only by SetSkin; CustomizePlayerScreen uses it as the key in its dictionary.
        /// </summary>
        public string Id { get; private set; }
        public SkinType Type { get; private set; }
        public SkinData Data { get; private set; }

        public void SetSkin(SkinData data)
        {
            Id = data.Id;
            Type = data.Type;
            Data = data;

            // MIDRES sprites are used here, while the large player image on the customise screen
            // loads HIRES versions of the same sprites.
            _baseImage.sprite = Manager<SkinManager>.Instance.GetSprite(data.Skin.BaseSprite, SkinManager.SpriteResolution.MIDRES);
            // SetNativeSize resizes each part to its new sprite, since sprites can differ in size
            // between skins.
            _baseImage.SetNativeSize();
            _socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(data.Skin.SocketSprite, SkinManager.SpriteResolution.MIDRES);
            _socketImage.SetNativeSize();
            _eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(data.Skin.EyeSprite, SkinManager.SpriteResolution.MIDRES);
            _eyeImage.SetNativeSize();

            // The "#" prefix is added because the stored colours lack it; "00FF00" parses as
            // green.
            ColorUtility.TryParseHtmlString("#" + data.Skin.BaseColor, out Color colorBase);
            ColorUtility.TryParseHtmlString("#" + data.Skin.SocketColor, out Color colorSocket);
            ColorUtility.TryParseHtmlString("#" + data.Skin.EyeColor, out Color colorEye);

            _baseImage.color = colorBase;
            _socketImage.color = colorSocket;
            _eyeImage.color = colorEye;

            SetTypeImage();
        }

        /// <summary>
        /// Common, rare and legendary share one badge Image whose sprite changes; bonus skins hide
        /// it and show a separate object.
        /// </summary>
        private void SetTypeImage()
        {
            switch (Type)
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
        }

        /// <summary>
        /// There is no method that shows the lock again, so a tile stays unlocked until its object
        /// is destroyed.
        /// </summary>
        public void Unlock()
        {
            _lockedImage.SetActive(false);
        }

        public void Select()
        {
            _selectedImage.SetActive(true);
        }

        public void DeSelect()
        {
            _selectedImage.SetActive(false);
        }

        /// <summary>
        /// Equip and DeEquip switch the border and checkmark together, keeping the two marks in
        /// step.
        /// </summary>
        public void Equip()
        {
            _equipedBorderImage.SetActive(true);
            _equipedCheckmarkImage.SetActive(true);
        }

        public void DeEquip()
        {
            _equipedBorderImage.SetActive(false);
            _equipedCheckmarkImage.SetActive(false);
        }
    }
}
