/*
 * Offers a button that opens the contact form as a popup. The banner hides itself when the app
 * runs as beta.
 */
using MazeGame.Managers;
using MazeGame.Util.Logging;
using UnityEngine;
namespace MazeGame.UI
{
    public class FeedBackBanner : MonoBehaviour
    {
        private void Awake()
        {
            if (AppSettings.IsRunningAsBeta)
            {
                gameObject.SetActive(false);
            }
        }

        public void BtnOpenFeedbackForm()
        {
            OpenFeedbackForm();
        }

        private void OpenFeedbackForm()
        {
            // Does nothing when the contact form is already the open popup, so repeated taps
            // neither stack a second form nor log an extra analytics event.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() != null && Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<PopContactUs>() != null)
            {
                return;
            }
            
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OpenFeedback);
            Manager<MenuManager>.Instance.ShowPopUp(Util.Extensions.PopUpType.ContactUs);
        }
    }
}
