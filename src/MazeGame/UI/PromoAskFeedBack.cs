/*
 * A feedback form promo. The message must be at least five characters; once it is, the buttons are
 * disabled, a loading indicator appears, and the message, prefixed with the app version code, is
 * sent with a fixed contact address as Base64-encoded, URL-escaped query parameters of a GET
 * request. The request is abandoned after five seconds. A response of exactly "1" shows a received
 * message, and anything else shows a failure message, after which the promo closes. OnEnable
 * resets the input, the indicators and the buttons for the next showing.
 */
using System;
using System.Collections;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using MazeGame.Managers;
using MazeGame.Util;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class PromoAskFeedBack : PromoPopup
    {
        [SerializeField] private GameObject _textWrong;
        [SerializeField] private TextMeshProUGUI _contentText;
        [SerializeField] private GameObject _loadingObject;
        [SerializeField] private Button[] _interactables;

        private void OnEnable()
        {
            // The input field sits two levels above the text component, and clearing its text
            // resets what the player typed.
            _contentText.transform.parent.parent.GetComponent<TMP_InputField>().text = "";
            _textWrong.SetActive(false);
            _loadingObject.SetActive(false);

            foreach (var button in _interactables)
            {
                button.interactable = true;
            }
        }

        public void BtnSendFeedback()
        {
            Manager<AudioManager>.Instance.PlayEffect(
                Manager<AudioManager>.Instance.sfxUiButtonClick, volumeBoost: 1f);

            TrySendFeedBack();
        }

        /// <summary>
        /// Function used for trying to send feedback from the player
        /// </summary>
        private void TrySendFeedBack()
        {
            var emailAddress = "";

            _textWrong.SetActive(false);

            emailAddress = "feedback@studio.example";

            emailAddress.Trim();
            emailAddress.TrimEnd();

            // Shorter input only shows the warning text and sends nothing.
            if (_contentText.text.Length >= 5)
            {
                foreach (var button in _interactables)
                {
                    button.interactable = false;
                }

                _loadingObject.SetActive(true);

                // The buttons stay disabled from here on; only the next OnEnable turns them back
                // on.
                StartCoroutine(ProcessContactForm(emailAddress, _contentText.text));
            }
            else
            {
                _textWrong.SetActive(true);
            }
        }

        /// <summary>
        /// Function to encode an string to base 64 string
        /// note that all messages should be compatible are parsable, so no extra characters like _ or % is allowed
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private string EncodeStringToBase64(string msg)
        {
            // Base64 output can contain '+', '/' and '=', which is why the caller also applies
            // Uri.EscapeDataString.
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(msg));
        }

        /// <summary>
        /// Process contact form.
        /// </summary>
        /// <param name="emailAddress">Emailaddress.</param>
        /// <param name="message">Message.</param>
        public IEnumerator ProcessContactForm(string emailAddress, string message)
        {
            var url = "https://ws.studio.example/app/cform/formprocessor.php?message={0}&packagename={1}&language={2}&email={3}";

            // Example: a message "hi" is sent as "(BundleVersion: <code>)  : hi " before encoding.
            var messageToEncode = $"(BundleVersion: {AppSettings.GetCurrentVersionCode()})  : {message} ";

            url = String.Format(url, Uri.EscapeDataString(EncodeStringToBase64(messageToEncode)), "com.example.mazegame", "nl", Uri.EscapeDataString(EncodeStringToBase64(emailAddress)));

            WWW foundwww = null;
            // Waits for DownloadFile to finish; the callback sets foundwww to the response, or to
            // null on a timeout or error.
            yield return StartCoroutine(DownloadFile(url, value => foundwww = value));

            // The response body must be exactly "1"; a null result or any other text counts as
            // failure.
            if (foundwww != null && foundwww.text == "1")
            {
                Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.RECEIVEDFEEDBACK);

                ClosePopup();
            }
            else
            {
                Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.MESSAGEFAILED);

                ClosePopup();
            }

            yield return null;
        }

        /// <summary>
        /// Function for trying to download a text file from the given url
        /// if the download succeeds it will result with the found WWW file
        /// </summary>
        /// <param name="url"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private IEnumerator DownloadFile(string url, Action<WWW> result)
        {
            // A plain GET request; the form data travels only in the query string.
            WWW www = new WWW(url);
            float elapsedTime = 0.0f;

            while (!www.isDone)
            {
                // Time.deltaTime follows the game's time scale, so the five-second limit is in
                // scaled game time.
                elapsedTime += Time.deltaTime;
                if (elapsedTime >= 5f)
                    break;
                yield return null;
            }

            // A request cut off by the timeout still has isDone false, so it yields null, the same
            // as a reported error.
            if (!www.isDone || !string.IsNullOrEmpty(www.error))
            {
                result(null);
                yield break;
            }

            result(www);
        }
    }
}
