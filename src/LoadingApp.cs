/*
 * Loading screen that, at Start, loads the Game scene asynchronously, then unloads LoadingScene.
 * It also holds a message routine that shows a random unused text every few real-time seconds. The
 * routine picks its message list by whether the IntentReceivedImage PlayerPrefs key exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingApp : MonoBehaviour
{
    [SerializeField] private float _waitForSecondsNextText = 5f;

    [SerializeField]
    private string[] _waitingProgressTextMsgs;

    [SerializeField]
    private string[] _waitingProgressReceivingImageTextMsgs;

    [SerializeField] private TextMeshProUGUI _loadingText;

    [SerializeField]
    private GameObject _mainCamera;

    private List<string> _usedTextMsgs;
    // Start is called before the first frame update
    void Start()
    {
        _usedTextMsgs = new List<string>();
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        AsyncOperation loadScene = SceneManager.LoadSceneAsync("Game");
        loadScene.allowSceneActivation = true;

        // Both must hold before unloading: on a fast load the loop still yields until frame 13.
        while (!loadScene.isDone || Time.frameCount < 13)
        {
            yield return 0;
        }

        SceneManager.UnloadSceneAsync("LoadingScene");
    }

    private IEnumerator TextIterator()
    {
        while (gameObject.activeInHierarchy)
        {
            _loadingText.text = PlayerPrefs.HasKey("IntentReceivedImage") ? GetNextRandomWaitingText(_waitingProgressReceivingImageTextMsgs) : GetNextRandomWaitingText(_waitingProgressTextMsgs);

            yield return new WaitForSecondsRealtime(_waitForSecondsNextText);
        }
    }

    private string GetNextRandomWaitingText(string[] textMsgs)
    {
        if (textMsgs != null && textMsgs.Length != 0)
        {
            string nextText = null;
            // Makes up to twice the list length random picks, for example 6 tries for 3 messages.
            // Picked texts stay in _usedTextMsgs, so once all are used, or every try repeats one,
            // the method returns null.
            for (int i = 0; i < textMsgs.Length * 2; i++)
            {
                nextText = textMsgs[UnityEngine.Random.Range(0, textMsgs.Length)];
                if (!_usedTextMsgs.Contains(nextText))
                {
                    _usedTextMsgs.Add(nextText);
                    return nextText;
                }
            }
        }
        return null;
    }
}
