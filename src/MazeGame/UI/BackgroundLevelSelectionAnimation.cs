/*
 * Scales this object's width back and forth between 1 and 1.1 for as long as it is enabled, each
 * leg taking eight seconds at constant speed, and puts it back at normal size when disabled. Each
 * finished tween flips _isFullySized and starts the opposite leg, so the loop keeps going until
 * OnDisable kills the tweens.
 */
using DG.Tweening;
using UnityEngine;

namespace MazeGame.UI
{
    public class BackgroundLevelSelectionAnimation : MonoBehaviour
    {
        private const float CONSTANT_ANIMATION_TIME = 8f;
        private bool _isFullySized;
        private float _delay;

        private void OnEnable()
        {
            PlayConstantAnimation();
        }

        private void OnDisable()
        {
            transform.DOKill();
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// The delay is read each time a leg starts, so it pauses before every leg, not only the
        /// first, and only affects legs started after this call.
        /// </summary>
        public void SetDelay(float delay)
        {
            _delay = delay;
        }

        public void PlayConstantAnimation()
        {
            if (!_isFullySized)
            {
                transform.DOScaleX(1.1f, CONSTANT_ANIMATION_TIME).SetEase(Ease.Linear).SetDelay(_delay).OnComplete(
                    () =>
                    {
                        _isFullySized = true;
                        PlayConstantAnimation();
                    });
            }
            else
            {
                transform.DOScaleX(1f, CONSTANT_ANIMATION_TIME).SetEase(Ease.Linear).SetDelay(_delay).OnComplete(
                    () =>
                    {
                        _isFullySized = false;
                        PlayConstantAnimation();
                    });
            }

        }
    }
}
