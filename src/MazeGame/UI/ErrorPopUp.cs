/*
 * Shows an error message with its title, and when closed resumes a level the player was in before
 * going back in the screen flow.
 */
using System;
using MazeGame.Managers;
using TMPro;
using UnityEngine;


namespace MazeGame.UI
{
    public class ErrorPopUp : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _errorText;
        [SerializeField]
        private TextMeshProUGUI _titleText;

        public enum ErrorMessage
        {
            NOINTERNET = 0,
            PURCHASEFAILED,
            REWARDVIDEOFAILED,
            RECEIVEDMESSAGE,
        }

        public enum ErrorTitle
        {
            NOINTERNET = 0,
            PURCHASEFAILED,
            REWARDVIDEOFAILED,
            RECEIVEDMESSAGE,
        }


        #region Button_Logic

        public void BtnClosePopUp()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            // Resumes only when a level exists and the user was playing, so closing the popup from
            // a menu does not restart gameplay.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null &&
                Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Manager<LevelManager>.Instance.ResumeLevel();
            }
            
            // Navigation happens whether or not a level was resumed.
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }


        public void SetErrorText(String errorText)
        {
            _errorText.text = errorText;
        }

        public void SetTitleText(String titleText)
        {
            _titleText.text = titleText;
        }


        #endregion
    }
}
