/*
 * Shows the privacy policy prompt. On enable it fills a scroll container with copies of a
 * background sprite, stacked to cover the screen height. The buttons open the policy or terms page
 * in the browser, or accept the policies, which records the onboarding step, stores the
 * acceptance, closes all popups and starts the first-time tutorial if it is not yet completed.
 * Each button action runs as a coroutine that first waits one frame.
 */
using System.Collections;
using General.Util;
using MazeGame.Managers;
using MazeGame.Util.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class PrivacyPolicyPopup : MonoBehaviour
    {
        [SerializeField] private GameObject _backgroundItemPrefab;
        [SerializeField] private Transform _backgroundContent;

        private const string _PRIVACY_POLICY_URL = "http://www.studio.example/privacypolicy.php?utm_source=com.example.mazegame";
        private const string _TERMS_OF_SERVICE_URL = "http://www.studio.example/termsconditions.php?utm_source=com.example.mazegame";

        private void OnEnable()
        {
            CreateBackgrounds();
        }

        #region BUTTONS

        public void BtnPrivacyPolicy()
        {
            Manager<AudioManager>.Instance.PlayEffect(
                Manager<AudioManager>.Instance.sfxUiButtonClick, volumeBoost: 1f);

            StartCoroutine(ShowPrivacyPolicy());
        }

        public void BtnTermsOfService()
        {
            Manager<AudioManager>.Instance.PlayEffect(
                Manager<AudioManager>.Instance.sfxUiButtonClick, volumeBoost: 1f);

            StartCoroutine(ShowTermsOfService());
        }

        public void BtnAcceptPolicies()
        {
            Manager<AudioManager>.Instance.PlayEffect(
                Manager<AudioManager>.Instance.sfxUiButtonClick, volumeBoost: 1f);

            StartCoroutine(AcceptPolicies());
        }

        #endregion

        private void CreateBackgrounds()
        {
            // The sprite and the material are looked up with different region indices.
            var bg = Manager<BackgroundDefinitions>.Instance.GetSpriteBasedOnRegion(0);
            var material = Manager<BackgroundDefinitions>.Instance.GetLevelMaterialBasedOnRegion(1);
            // Both screen dimensions pass through the same ConvertToReferenceHeight conversion.
            var width = General.Util.Utility.ConvertToReferenceHeight(Screen.width);
            var height = General.Util.Utility.ConvertToReferenceHeight(Screen.height);

            var ratio = ((float) bg.texture.height / bg.texture.width);

            // Each tile is as wide as the screen, with its height scaled to keep the texture's
            // aspect ratio.
            var newHeight = (width * ratio);

            // Example: a 1024×512 texture gives a ratio of 0.5, so with a width of 1080 each tile
            // is 540 high; a height of 1920 needs ceil(3.56) = 4 tiles.
            var count = Mathf.CeilToInt(height / newHeight);

            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(_backgroundItemPrefab);
                Image img = go.GetComponent<Image>();
                img.sprite = bg;
                img.material = material;
                img.GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
                go.transform.SetParent(_backgroundContent);

                // After reparenting, the local scale is reset to one so the tile keeps the size
                // set through sizeDelta.
                go.transform.localScale = Vector3.one;
            }
        }

        private IEnumerator ShowPrivacyPolicy()
        {
            // Waits one frame before opening the page.
            yield return 0;

            Application.OpenURL(_PRIVACY_POLICY_URL);
        }

        private IEnumerator ShowTermsOfService()
        {
            yield return 0;

            Application.OpenURL(_TERMS_OF_SERVICE_URL);
        }

        private IEnumerator AcceptPolicies()
        {
            yield return 0;

            // The analytics event and onboarding step "B" are recorded only the first time; the
            // acceptance flag below is written on every accept.
            if (!UserDataManager.IsOnBoardingStepFinished("B"))
            {
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_PolicyAccepted);
                UserDataManager.OnBoardingAddStep("B");
            }

            UserDataManager.AcceptedPolicy = 1;

            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();

            // The first-time tutorial starts unless the tutorial state is already Completed.
            if (UserDataManager.CurrentTutorialState != (int)TutorialManager.TutorialProgressionState.Completed)
            {
                Manager<TutorialManager>.Instance.StartFirstTimeTutorialSequence();
            }
        }
    }
}
