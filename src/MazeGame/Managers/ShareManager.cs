/*
 * Shares the app through native share views and rewards a first Facebook share with coins.
 * ShareApp prefers the Facebook composer while no sharing reward has been received and the service
 * is available. Otherwise it logs an analytics event and opens the generic share sheet with
 * localized text and a link. Both completions raise the static OnSharingResult event, and the
 * Facebook one also credits the reward the first time.
 */
using MazeGame.Util.Logging;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace MazeGame.Managers
{
    public class ShareManager : Manager<ShareManager>
    {
        public delegate void SharingResult(bool isSuccess, int amountAdded = 0);
        public static event SharingResult OnSharingResult;

        private const int RECEIVE_COINS_FOR_SHARING_APP = 250;
        public void ShareViaShareSheet(string text)
        {
            // Text is set only when non-empty; the popover is anchored at the last touch before
            // the view opens.
            ShareSheet _shareSheet = new ShareSheet();

            if (!string.IsNullOrEmpty(text))
                _shareSheet.Text = text;

                NPBinding.UI.SetPopoverPointAtLastTouchPosition();
                NPBinding.Sharing.ShowView(_shareSheet, OnFinishedSharing);

        }
        private void OnFinishedSharing(eShareResult _result)
        {
            Debug.Log("Finished Sharing: result " + _result);
            // Success means SUCCEEDED; no coin amount is passed, so listeners get 0.
            if (OnSharingResult != null)
                OnSharingResult(_result == eShareResult.SUCCEEDED);
           

        }

        public void ShareApp()
        {
            if (UserDataManager.ReceivedCoinsForSharingApp < 1 && NPBinding.Sharing.IsFBShareServiceAvailable())
            {
                ShareAppViaFaceBook();
                return;
            }
            
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.ShareButton);
            var inviteText = I2.Loc.LocalizationManager.GetTranslation("msgShareApp");
            ShareViaShareSheet(string.Format("{0}{1}{2}", inviteText, System.Environment.NewLine, "http://share.example"));
        }
        
        private void OnFinishedSharingFacebook(eShareResult _result)
        {
            Debug.Log("Finished Sharing: result " + _result);
            // The reward depends only on whether coins were already received, not on _result. The
            // += reads GetCoinsForSharingApp while the counter is still below 1, so 250 is added,
            // after which it returns 0 and later shares pay nothing.
            if (GetCoinsForSharingApp() > 0)
            {
                if (OnSharingResult != null)
                    OnSharingResult(_result == eShareResult.SUCCEEDED, GetCoinsForSharingApp());
               
               
                Manager<EconomyManager>.Instance.IncreaseRoboCoins(GetCoinsForSharingApp(), "Sharing", "Facebook");
                    UserDataManager.ReceivedCoinsForSharingApp += GetCoinsForSharingApp();
            }
            else
            {
                if (OnSharingResult != null)
                    OnSharingResult(_result == eShareResult.SUCCEEDED);
            }
        }
        
        public void ShareAppViaFaceBook()
        {
            FBShareComposer _shareSheet = new FBShareComposer();
            _shareSheet.Text            = I2.Loc.LocalizationManager.GetTranslation("msgShareApp");
            _shareSheet.URL             = "http://share.example";

            NPBinding.Sharing.ShowView(_shareSheet, OnFinishedSharingFacebook);

        }

        public int GetCoinsForSharingApp()
        {
            // 250 coins while fewer than 1 have been received, otherwise 0.
            if (UserDataManager.ReceivedCoinsForSharingApp < 1)
                return RECEIVE_COINS_FOR_SHARING_APP;
            else
                return 0;
        }


    }

}
