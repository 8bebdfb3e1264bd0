/*
 * Loads skin definitions from the Skins/Skins JSON resource and splits them into shop skins and a
 * pool of still-locked bonus skins. It also indexes four serialized sprite lists by sprite name,
 * one per resolution. Unlock and equip state lives in UserDataManager lists, and buying checks and
 * deducts coins through EconomyManager. Awake runs InitializeSkins first, which reads unlock
 * state, so UserDataManager data must be usable by then. GetRandomBonusSkin moves a skin out of
 * the bonus pool into the shop and marks it unlocked, so a drawn skin is never drawn again.
 */
using System;
using System.Collections.Generic;
using MazeGame.UI;
using MazeGame.Util.Device;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;

namespace MazeGame.Managers
{
    [Serializable]
    public class Skin
    {
        /// <summary>
        /// JsonUtility maps JSON keys to these public fields by name, so renaming a field breaks
        /// loading of that value.
        /// </summary>
        public string BaseSprite;
        public string SocketSprite;
        public string EyeSprite;
        public string MouthSprite;
        public string BaseColor;
        public string SocketColor;
        public string EyeColor;
        public string MouthColor;
    }

    [Serializable]
    public class SkinData
    {
        public string Id;
        public SkinType Type;
        public Skin Skin;
    }

    [Serializable]
    public class AllSkinData
    {
        /// <summary>
        /// The JSON root object must hold the skins in an array named AllSkins.
        /// </summary>
        [SerializeField]
        public List<SkinData> AllSkins = new List<SkinData>();
    }

    public class SkinManager : Manager<SkinManager>
    {
        public const string DEFAULT_SKIN = "CLEVER";
        /// <summary>
        /// Keyed by skin Id: every non-bonus skin, plus bonus skins that are already unlocked or
        /// have been drawn.
        /// </summary>
        private Dictionary<string, SkinData> _shopSkins = new Dictionary<string, SkinData>();

        private Dictionary<string, SkinData> _allSkins = new Dictionary<string, SkinData>();

        /// <summary>
        /// Sprite name to sprite for each resolution, filled in Awake; a sprite name repeated
        /// within one list throws.
        /// </summary>
        private Dictionary<string, Sprite> _allSpritesHires = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> _allSpritesMidres = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> _allSpritesLores = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> _allSpritesSmall = new Dictionary<string, Sprite>();

        public Sprite CommonTypeSprite;
        public Sprite RareTypeSprite;
        public Sprite LegendaryTypeSprite;

        [SerializeField]
        private List<Sprite> _skinSpritesHires;

        [SerializeField]
        private List<Sprite> _skinSpritesMidres;

        [SerializeField]
        private List<Sprite> _skinSpritesLores;

        [SerializeField]
        private List<Sprite> _skinSpritesSmall;

        /// <summary>
        /// Locked bonus skins waiting to be drawn; GetRandomBonusSkin removes entries from it.
        /// </summary>
        private List<SkinData> _bonusSkins = new List<SkinData>();


        /// <summary>
        /// NONE, or any other value not handled, makes GetSprite return null.
        /// </summary>
        public enum SpriteResolution
        {
            NONE,
            LOWRES,
            MIDRES,
            HIRES
        }

        private void Awake()
        {
            InitializeSkins();
            foreach (var skinSprite in _skinSpritesHires)
            {
                _allSpritesHires.Add(skinSprite.name, skinSprite);
            }

            foreach (var skinSprite in _skinSpritesMidres)
            {
                _allSpritesMidres.Add(skinSprite.name, skinSprite);
            }

            foreach (var skinSprite in _skinSpritesLores)
            {
                _allSpritesLores.Add(skinSprite.name, skinSprite);
            }

            foreach (var skinSprite in _skinSpritesSmall)
            {
                _allSpritesSmall.Add(skinSprite.name, skinSprite);
            }
        }

        /// <summary>
        /// Replaces all three collections, so a second call re-sorts bonus skins by their current
        /// unlock state. If the resource is missing, Resources.Load returns null and reading .text
        /// throws.
        /// </summary>
        public void InitializeSkins()
        {
            _allSkins = new Dictionary<string, SkinData>();
            _shopSkins = new Dictionary<string, SkinData>();
            _bonusSkins = new List<SkinData>();

            var allSkinJson = Resources.Load<TextAsset>("Skins/Skins").text;
            var allSkinData = JsonUtility.FromJson<AllSkinData>(allSkinJson);
            foreach (var skin in allSkinData.AllSkins)
            {
                // An id repeated in the JSON throws.
                _allSkins.Add(skin.Id, skin);
                // Checking the unlock may also create the unlocked list with the default skin as
                // its only entry.
                if (skin.Type == SkinType.BONUS && !IsSkinUnlocked(skin.Id))
                {
                    _bonusSkins.Add(skin);
                }
                else
                {
                    _shopSkins.Add(skin.Id, skin);
                }
            }
        }

        /// <summary>
        /// Falls back to DEFAULT_SKIN when the equipped id is not a shop skin, for example a locked
        /// bonus skin or an unknown id. It throws KeyNotFoundException if DEFAULT_SKIN itself is
        /// absent.
        /// </summary>
        public SkinData GetCurrentSkin()
        {
            var skinId = UserDataManager.CurrentEquipedSkin;
            if (!_shopSkins.ContainsKey(skinId))
            {
                return _shopSkins[DEFAULT_SKIN];
            }

            return _shopSkins[skinId];
        }

        /// <summary>
        /// Unlike GetCurrentSkin, this also finds locked bonus skins.
        /// </summary>
        public SkinData GetSkinData(string skinId)
        {
            if (!_allSkins.ContainsKey(skinId))
                return _allSkins[DEFAULT_SKIN];

            return _allSkins[skinId];
        }

        public SkinData GetRandomBonusSkin()
        {
            if (_bonusSkins.Count < 1)
            {
                return null;
            }

            // The integer Range excludes its upper bound: with 3 skins in the pool, index is 0, 1
            // or 2.
            var index = UnityEngine.Random.Range(0, _bonusSkins.Count);
            var randomSkin = _bonusSkins[index];
            _bonusSkins.RemoveAt(index);

            _shopSkins.Add(randomSkin.Id, randomSkin);

            SetUnlockSkin(randomSkin.Id);

            return randomSkin;
        }

        /// <summary>
        /// LOWRES depends on the device: small screens read the Small list, all others the Lores
        /// list. A name missing from the chosen map returns null.
        /// </summary>
        public Sprite GetSprite(string spriteId, SpriteResolution resolution)
        {
            if (resolution == SpriteResolution.LOWRES)
            {
                if (DeviceInfo.Size != DeviceInfo.ScreenSize.SMALL)
                {
                    return _allSpritesLores.ContainsKey(spriteId) ? _allSpritesLores[spriteId] : null;
                }
                else
                {
                    return _allSpritesSmall.ContainsKey(spriteId) ? _allSpritesSmall[spriteId] : null;
                }
            }

            if (resolution == SpriteResolution.MIDRES)
            {
                return _allSpritesMidres.ContainsKey(spriteId) ? _allSpritesMidres[spriteId] : null;
            }

            if (resolution == SpriteResolution.HIRES)
            {
                return _allSpritesHires.ContainsKey(spriteId) ? _allSpritesHires[spriteId] : null;
            }

            return null;
        }

        /// <summary>
        /// Counts shop skins only, so locked bonus skins are excluded.
        /// </summary>
        public int GetSkinCount()
        {
            return _shopSkins.Count;
        }

        public List<SkinData> GetAllSkins()
        {
            var results = new List<SkinData>();
            foreach (var skin in _shopSkins)
            {
                results.Add(skin.Value);
            }

            return results;
        }

        public bool IsSkinEquiped(string skinId)
        {
            return skinId == UserDataManager.CurrentEquipedSkin;
        }

        /// <summary>
        /// The first call with no stored list seeds it with DEFAULT_SKIN and saves it.
        /// </summary>
        public bool IsSkinUnlocked(string skinId)
        {
            if (UserDataManager.UnlockedSkins == null)
            {
                var unlockedSkins = new List<string>();
                unlockedSkins.Add(DEFAULT_SKIN);
                UserDataManager.UnlockedSkins = unlockedSkins;
            }

            return UserDataManager.UnlockedSkins.Contains(skinId);
        }

        /// <summary>
        /// The price comes from the skin's type. An id not in the shop is priced as the default
        /// skin, yet the given id is still unlocked. The skin is unlocked and logged before the
        /// coins are deducted. When coins fall short, the shop popup opens and the method returns
        /// false. GetCurrentPopUp is read right after ShowPopUp, so the shop popup must be current
        /// by then.
        /// </summary>
        public bool UnlockSkin(string skinId)
        {
            var currentSkinData = _shopSkins.ContainsKey(skinId) ? _shopSkins[skinId] : _shopSkins[DEFAULT_SKIN];
            var price = EconomyManager.Instance.GetPriceOfSkinType(currentSkinData.Type);
            if (EconomyManager.Instance.HasEnoughRoCoins(price))
            {
                SetUnlockSkin(skinId);
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.SkinBought, "SkinId", skinId);
                EconomyManager.Instance.DecreaseRoCoins(price, "Skin", skinId);
                return true;
            }

            else
            {
                MenuManager.Instance.ShowPopUp(PopUpType.Shop, true);
                MenuManager.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
            }

            return false;
        }

        /// <summary>
        /// Stores any id as given; GetCurrentSkin falls back to the default for ids outside the
        /// shop.
        /// </summary>
        public void SetCurrentSkin(string skinId)
        {
            UserDataManager.CurrentEquipedSkin = skinId;
        }

        /// <summary>
        /// Unlike IsSkinUnlocked, this creates an empty list without the default skin. The final
        /// assignment sends the list back through the property setter.
        /// </summary>
        public void SetUnlockSkin(string skinId)
        {
            if (UserDataManager.UnlockedSkins == null)
            {
                UserDataManager.UnlockedSkins = new List<string>();
            }

            var unlockedSkins = UserDataManager.UnlockedSkins;

            if (!unlockedSkins.Contains(skinId))
            {
                unlockedSkins.Add(skinId);
            }

            UserDataManager.UnlockedSkins = unlockedSkins;
        }
    }
}
