using MazeGame.Managers;
using MazeGame.Util;
using UnityEngine;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    /// <summary>
    /// Each promo type keeps its "don't ask again" flag in PlayerPrefs under the type's name.
    /// </summary>
    public class PromoPopup : MonoBehaviour
    {
        [SerializeField] private Extensions.PromoPopupType _promoType;

        public Extensions.PromoPopupType PromoPopupType => _promoType;

        /// <summary>
        /// Function used to check if the current item has already created an playerprefitem
        /// if not it will be created by default if will be false (0)
        /// </summary>
        public bool DontAskAgainIsSet()
        {
            // Writes 0 for a missing key, so a new promo type counts as not dismissed.
            if (!PlayerPrefs.HasKey(_promoType.ToString()))
            {
                PlayerPrefs.SetInt(_promoType.ToString(), 0);
            }

            return System.Convert.ToBoolean(PlayerPrefs.GetInt(_promoType.ToString()));
        }

        public void BtnClosePopup()
        {
            ClosePopup();
        }

        public void BtnDontShowAgain()
        {
            SetDontAskAgain();
            ClosePopup();
        }

        /// <summary>
        /// Setter to change the desired player pref item for disabling the future popups
        /// </summary>
        public void SetDontAskAgain()
        {
            // Stored as 1; DontAskAgainIsSet reads any non-zero value as true.
            PlayerPrefs.SetInt(_promoType.ToString(), 1);
        }

        public void ClosePopup()
        {
            Manager<MenuManager>.Instance.CloseCurrentPromoPopUp();
        }

        private void Update()
        {
            // Pressing D while the popup is active sets the "don't ask again" flag.
            if (Input.GetKeyDown(KeyCode.D))
            {
                SetDontAskAgain();
            }
        }
    }
}
