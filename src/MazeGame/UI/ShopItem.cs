/*
 * Fills one shop button from an IAPItemData entry: the item type chooses which amount labels,
 * indicator sprite, background and indicator colour are set, and every type then gets its store
 * price text and icon.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class ShopItem : MonoBehaviour
    {
        [SerializeField] private Image _onSaleImage;

        [SerializeField] private Image _iconImage;
        [SerializeField] private Image _iconIndicatorImage;
        [SerializeField] private Image _indicatorImage;
        [SerializeField] private Image _backgroundImage;

        [SerializeField] private TextMeshProUGUI _txtAmountBatteries;
        [SerializeField] private TextMeshProUGUI _txtAmountCoins;

        [SerializeField] private TextMeshProUGUI _costRealMoney;

        [SerializeField] private Sprite _indicatorBattery;
        [SerializeField] private Sprite _indicatorRocoin;

        [SerializeField] private Sprite _backgroundBattery;
        [SerializeField] private Sprite _backgroundRocoin;

        [SerializeField] private Color _colorBatteryIndicator;
        [SerializeField] private Color _colorCoinIndicator;

        public void SetupItem(EconomyManager.IAPItemData itemData)
        {
            // Bundle fills both amount labels but keeps the prefab's sprites and colour; any other
            // unlisted type only gets the price and icon set after the switch.
            switch (itemData.itemType)
            {
                case ShopItemType.RoCoins:
                    {
                        _txtAmountCoins.text = itemData.amountRocoin.ToString();
                        _iconIndicatorImage.sprite = _indicatorRocoin;
                        _backgroundImage.sprite = _backgroundRocoin;
                        _indicatorImage.color = _colorCoinIndicator;
                    }
                    break;
                case ShopItemType.Batteries:
                    {

                        _txtAmountBatteries.text = itemData.amountBatteries.ToString();
                        _iconIndicatorImage.sprite = _indicatorBattery;
                        _indicatorImage.color = _colorBatteryIndicator;
                        _backgroundImage.sprite = _backgroundBattery;
                    }
                    break;
                case ShopItemType.Bundle:
                    {
                        _txtAmountBatteries.text = itemData.amountBatteries.ToString();
                        _txtAmountCoins.text = itemData.amountRocoin.ToString();
                    }
                    break;
                default:
                    break;
            }
            // The price text is whatever string IAPurchaseManager returns for the item's
            // consumable product.
            _costRealMoney.text = Manager<IAPurchaseManager>.Instance.GetStoreItemPrice(itemData.consumableProduct);
            _iconImage.sprite = itemData.spriteIcon;
            // Resizes the icon to the new sprite's own pixel size, so icons of different sizes are
            // not stretched to the prefab's rect.
            _iconImage.SetNativeSize();
        }
    }
}
