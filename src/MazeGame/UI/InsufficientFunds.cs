/*
 * Handles the two buttons on the popup shown when the player cannot afford something: one closes
 * it and the other opens the shop screen.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using UnityEngine;

namespace MazeGame.UI
{
    public class InsufficientFunds : MonoBehaviour
    {
        #region Public Methods

        public void BtnCancelPurchase()
        {
            CloseInsufficientFundsPopup();
        }

        public void BtnBuyMore()
        {
            ShowPurchaseScreen();
        }
        #endregion Public Methods
        #region Private Methods

        /// <summary>
        /// Closing means stepping back in the screen flow, not hiding this object directly.
        /// </summary>
        private void CloseInsufficientFundsPopup()
        {
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        private void ShowPurchaseScreen()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.Shop);
        }

        #endregion Private Methods

    }
}
