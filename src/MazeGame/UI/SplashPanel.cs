/*
 * Plays the splash intro once and hands over to the game: after a short wait the title mask slides
 * off to the right, the loading text and spinner scale in and the spinner turns endlessly, while
 * world 1 and the level selection screen are set up behind it. When the slide ends, ContinueToGame
 * stops these tweens, starts the game and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using UnityEngine;
using DG.Tweening;

namespace MazeGame.UI
{
    public class SplashPanel : MonoBehaviour
    {
        [SerializeField] private Transform _loadingTextPanel;
        [SerializeField] private Transform _titleMaskPanel;
        [SerializeField] private Transform _spinnerPanel;

        void Awake()
        {
            DOTween.Init();
            StartCoroutine(AnimatePanel());
        }

        public IEnumerator AnimatePanel()
        {
            yield return new WaitForSeconds(0.3f);
            // Target is one screen width further right, e.g. x 540 on a 1080 wide screen gives
            // 1620.
            float pos = _titleMaskPanel.transform.position.x + Screen.width;
            _titleMaskPanel.DOMoveX(pos, 1.0f).OnComplete(() => ContinueToGame()).SetDelay(1f);
            _loadingTextPanel.DOScale(1.0f, 0.1f);
            Vector3 endRotation = new Vector3(0, 0, -360);
            // FastBeyond360 lets the -360 target count as a full turn rather than no rotation, and
            // SetLoops(-1) repeats it forever.
            _spinnerPanel.DOScale(1.0f, 0.1f).OnComplete(() => _spinnerPanel.DOLocalRotate(endRotation, 2.0f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear));
            Manager<LevelManager>.Instance.SetWorld(1);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }

        private void ContinueToGame()
        {
            Debug.Log("Continue from splash");
            // The spinner loop never ends on its own, so all three tweens are killed before the
            // panel is hidden.
            _loadingTextPanel.DOKill();
            _titleMaskPanel.DOKill();
            _spinnerPanel.DOKill();
            Manager<LevelManager>.Instance.StartGame();
            gameObject.SetActive(false);

        }

    }

}
