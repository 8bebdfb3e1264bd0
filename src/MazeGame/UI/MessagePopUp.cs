/*
 * Shows a localized popup and closes it again. SetMessage picks an I2 Localization term pair for
 * the title and body from a Message value. The close handler plays a click, resumes a level the
 * user is still playing and steps the menu flow back one screen.
 */
using I2.Loc;
using MazeGame.Managers;
using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    /// <summary>
    /// Holds the popup's text information and events.
    /// </summary>
    public class MessagePopUp : MonoBehaviour
    {
        #region SERIALIZED FIELDS

        [SerializeField] private TextMeshProUGUI _errorText;

        [SerializeField] private TextMeshProUGUI _titleText;

        [SerializeField] private Localize _localizeTitle;

        [SerializeField] private Localize _localizeMessage;

        #endregion

        #region EVENTS

        /// <summary>
        /// Bound to the close button. The level is resumed and movement re-enabled only when a
        /// level exists and IsUserPlaying is true, so closing from a menu just navigates back.
        /// </summary>
        public void BtnClosePopUp()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            // The null check comes first so IsUserPlaying is never read on a missing level.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Manager<LevelManager>.Instance.ResumeLevel();
                // Movement is allowed again only after the level resumes, and both happen before
                // the screen flow goes back.
                Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
            }

            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }
        
        #endregion

        /// <summary>
        /// Each Message value maps to its own title term and message term, and assigning Term makes
        /// the Localize components show the text for that term. A value cast from outside the enum
        /// matches no case and leaves the previous terms in place.
        /// </summary>
        public void SetMessage(Message message)
        {
            switch (message)
            {
                case Message.NOINTERNET:
                    _localizeTitle.Term = "popMessageNoInternetTitle";
                    _localizeMessage.Term = "popMessageNoInternetMessage";
                    break;
                case Message.PURCHASEFAILED:
                    _localizeTitle.Term = "popMessagePurchaseFailedTitle";
                    _localizeMessage.Term = "popMessagePurchaseFailedMessage";
                    break;
                case Message.RECEIVEDMESSAGE:
                    _localizeTitle.Term = "popMessageReceivedMessageTitle";
                    _localizeMessage.Term = "popMessageReceivedMessageMessage";
                    break;
                case Message.SHOPITEMS:
                    _localizeTitle.Term = "popMessageShopItemsTitle";
                    _localizeMessage.Term = "popMessageShopItemsMessage";
                    break;
                case Message.MESSAGEFAILED:
                    _localizeTitle.Term = "popMessageFailedMessageTitle";
                    _localizeMessage.Term = "popMessageFailedMessageMessage";
                    break;
                case Message.RECEIVEDFEEDBACK:
                    _localizeTitle.Term = "popMessageReceivedFeedbackTitle";
                    _localizeMessage.Term = "popMessageReceivedFeedbackMessage";
                    break;
                case Message.BETAVERSION:
                    _localizeTitle.Term = "popMessageBetaVersionTitle";
                    _localizeMessage.Term = "popMessageBetaVersionMessage";
                    break;
                case Message.REWARDEDVIDEOFAILED:
                    _localizeTitle.Term = "popMessageRewardFailedTitle";
                    _localizeMessage.Term = "popMessageRewardFailedMessage";
                    break;
            }
        }

        #region ENUM

        /// <summary>
        /// Chooses the term pair that SetMessage applies, and every member has a case there.
        /// </summary>
        public enum Message
        {
            NOINTERNET,
            PURCHASEFAILED,
            RECEIVEDMESSAGE,
            SHOPITEMS,
            MESSAGEFAILED,
            RECEIVEDFEEDBACK,
            BETAVERSION,
            REWARDEDVIDEOFAILED
        }

        #endregion
    }
}
