/*
 * Controls the panel shown during Hint-mode levels. Enabling it subscribes to the current level's
 * game-playing-mode event, and disabling it unsubscribes, so the pause button's sprite and
 * translated label follow each pause or resume. Its buttons pause or resume the hint (only while
 * the level is in Hint mode), restart the level for real play, replay the hint, or quit to level
 * selection. Both OnEnable and OnDisable read LevelManager.CurrentActiveLevel, so a level must be
 * active whenever the panel changes state.
 */
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class HintOptionsPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform _pnlBoundariesRectTransform;

        [SerializeField] private Image _togglePauseRenderer;
        [SerializeField] private Sprite _pauseImage;
        [SerializeField] private Sprite _resumeImage;
        [SerializeField] private TextMeshProUGUI _textTogglePause;

        private void OnEnable()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange += OnGamePlayModeChange;
        }
        
        private void OnDisable()
        {
            // Unsubscribing only works if this is still the same ActiveLevel instance that
            // OnEnable subscribed to.
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange -= OnGamePlayModeChange;
        }

        public void BtnPauseGame()
        {
            TogglePause();
        }

        public void BtnPlayLevel()
        {
            PlayLevel();
        }

        public void BtnReplayHint()
        {
            ReplayHint();
        }

        public void BtnGoToLevelSelection()
        {
            GoToLevelSelection();
        }

        private void OnGamePlayModeChange(ActiveLevel.GamePlayMode gamePlayMode)
        {
            // Any mode other than PLAYING or PAUSED leaves the text empty, which clears the label
            // and keeps the current sprite.
            string resultText = "";
            switch (gamePlayMode)
            {
                case ActiveLevel.GamePlayMode.PLAYING:
                    resultText = "btnPause".GetTranslatedTerm();
                    _togglePauseRenderer.sprite = _pauseImage;
                    break;
                case ActiveLevel.GamePlayMode.PAUSED:
                    resultText = "btnResume".GetTranslatedTerm();
                    _togglePauseRenderer.sprite = _resumeImage;
                    break;
            }

            _textTogglePause.text = resultText;
        }

        private void TogglePause()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Hint)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.TogglePauseGame();
            }
        }

        private void PlayLevel()
        {
            // The real play restarts in Bonus mode for a bonus level, else in Normal mode.
            Manager<LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Restart);
        }

        private void ReplayHint()
        {
            Manager<LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Restart, ActiveLevel.LevelPlayMode.Hint);
        }

        private void GoToLevelSelection()
        {
            // The level is ended with the Quit result before the level selection screen is shown.
            Manager<LevelManager>.Instance.EndLevel(Extensions.ResultLevelEnded.Quit);
            Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.LevelSelection);
        }
    }
}
