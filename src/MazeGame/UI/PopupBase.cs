/*
 * Base behaviour for popups that drop in from above the screen when enabled and slide back up when
 * closed. OnEnable, OnDisable and ClosePopup are virtual so subclasses can add behaviour around
 * the animations.
 */
using DG.Tweening;
using MazeGame.Managers;
using MazeGame.Util;
using UnityEngine;

namespace MazeGame.UI
{
    public class PopupBase : MonoBehaviour
    {
        private const float ANIMATION_TWEEN_TIME = 0.2f;

        [SerializeField] private RectTransform _panelToMove;

        private float _posYToHide;
        private float _posYToGo;

        private void Awake()
        {
            // Example: on a 1920-pixel-high screen with a 600-unit panel, the hidden Y is 2520,
            // which clears the panel's full height.
            _posYToHide = Screen.height + _panelToMove.sizeDelta.y;
            // Captured in Awake, before AnimateEnable first moves the panel away.
            _posYToGo = _panelToMove.transform.position.y;
        }

        /// <summary>
        /// Subclasses that override this should call the base version, or the slide-in never
        /// happens.
        /// </summary>
        public virtual void OnEnable()
        {
            AnimateEnable();
        }

        public virtual void OnDisable()
        {
        }

        public void BtnClosePopup()
        {
            Manager<AudioManager>.Instance.PlayEffect(
                Manager<AudioManager>.Instance.sfxUiButtonClick);

            ClosePopup();
        }

        /// <summary>
        /// Only animates the panel out; the GameObject is not deactivated here.
        /// </summary>
        public virtual void ClosePopup()
        {
            AnimateDisable();
        }

        //animations

        private void AnimateEnable()
        {
            // Snaps the panel to the hidden Y first, so each enable animates from the same place.
            _panelToMove.position = new Vector3(_panelToMove.transform.position.x, _posYToHide, _panelToMove.transform.position.z);

            _panelToMove.DOMoveY(_posYToGo, ANIMATION_TWEEN_TIME);
        }

        private void AnimateDisable()
        {
            _panelToMove.DOMoveY(_posYToHide, ANIMATION_TWEEN_TIME);
        }
    }
}
