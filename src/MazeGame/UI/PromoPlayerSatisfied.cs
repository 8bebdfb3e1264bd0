/*
 * A two-step satisfaction prompt that opens on the "like the game" panel. A like swaps to the
 * rating panel, and rating opens the store page for this app's identifier. A dislike opens the
 * feedback promo. Both the rating and the dislike paths set the don't-ask-again flag, so the
 * prompt does not appear again.
 */
using MazeGame.Managers;
using MazeGame.Util;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class PromoPlayerSatisfied : PromoPopup
    {
        [SerializeField] private GameObject _panelLikeTheGame;
        [SerializeField] private GameObject _panelGiveRating;

        private void OnEnable()
        {
            // Resets to the first panel on every enable, so a previous like does not carry over.
            _panelGiveRating.SetActive(false);
            _panelLikeTheGame.SetActive(true);
        }

        public void BtnLikeTheGame()
        {
            LikeTheGame();
        }

        public void BtnDislikeTheGame()
        {
            DislikeTheGame();
        }

        public void BtnGiveRating()
        {
            GiveRating();
        }

        private void LikeTheGame()
        {
            _panelGiveRating.SetActive(true);
            _panelLikeTheGame.SetActive(false);
        }

        private void DislikeTheGame()
        {
            // Opens the feedback promo and marks this promo as done, but does not call ClosePopup
            // itself.
            Manager<MenuManager>.Instance.ForceOpenPromoPopup(Extensions.PromoPopupType.FeedBack);
            SetDontAskAgain();
        }

        /// <summary>
        /// Function used on onclick to go the the google play page
        /// </summary>
        private void GiveRating()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
            SetDontAskAgain();
            ClosePopup();
        }
    }
}
