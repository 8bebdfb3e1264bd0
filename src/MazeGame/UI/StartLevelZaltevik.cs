/*
 * Shows the current player skin as three stacked UI images (base, socket, eye) and makes the eye
 * blink on a fixed timer. Update counts a timer down each frame and calls Blink when it runs out,
 * which plays a sound and squashes the eye vertically. SetPlayerSkin must be called from outside
 * to apply the selected skin's high-resolution sprites and colours; nothing in this class calls
 * it.
 */
using DG.Tweening;
using General.Extensions;
using MazeGame.Managers;
using MazeGame.Util.Logging;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class StartLevelZaltevik : MonoBehaviour
    {
        /// <summary>
        /// Seconds between blinks, used both as the starting value and the reset value of the
        /// countdown.
        /// </summary>
        private const float BLINK_TIME = 7f;

        [SerializeField] private Image _playerBaseImage;
        [SerializeField] private Image _playerSocketImage;
        [SerializeField] private Image _playerEyeImage;

        /// <summary>
        /// Countdown in seconds until the next blink; it runs down in Update and is refilled to
        /// BLINK_TIME when it reaches zero.
        /// </summary>
        private float _currentBlinkTimer = BLINK_TIME;
        
        private void OnEnable()
        {
            // Restarting the countdown on every enable means the first blink always comes a full 7
            // seconds after the image appears, not partway through a countdown left over from
            // before.
            _currentBlinkTimer = BLINK_TIME;
        }

        private void Update()
        {
            // Time.deltaTime keeps the interval in real seconds whatever the frame rate.
            _currentBlinkTimer -= Time.deltaTime;

            if (_currentBlinkTimer <= 0f)
            {
                // The timer is refilled rather than incremented, so any overshoot below zero is
                // dropped and the interval drifts slightly late instead of catching up.
                _currentBlinkTimer = BLINK_TIME;
                Blink();
            }
        }

        private void Blink()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxPlayerBlink, 1f, 0f);
            // The eye closes to 2% height over 0.1 s, then OnComplete tweens it back to full
            // height over another 0.1 s. If the closing tween is killed, OnKill restores full
            // scale so the eye is not left squashed.
            _playerEyeImage.transform.DOScaleY(0.02f, 0.1f).SetEase(Ease.InFlash).OnKill(() => { _playerEyeImage.transform.localScale = Vector3.one; }).OnComplete(() => { _playerEyeImage.transform.DOScaleY(1f, 0.1f).SetEase(Ease.OutFlash); });
        }
        
        public void SetPlayerSkin()
        {
            // All three layers come from the same current skin entry, so they stay consistent with
            // each other.
            var curSkin = Manager<SkinManager>.Instance.GetCurrentSkin();
            
            _playerBaseImage.sprite = Manager<SkinManager>.Instance.GetSprite(curSkin.Skin.BaseSprite, SkinManager.SpriteResolution.HIRES);
            // SetNativeSize resizes the Image to the sprite's own pixel size, so each layer takes
            // its high-resolution dimensions rather than the layout size.
            _playerBaseImage.SetNativeSize();

            _playerSocketImage.sprite = Manager<SkinManager>.Instance.GetSprite(curSkin.Skin.SocketSprite, SkinManager.SpriteResolution.HIRES);
            _playerSocketImage.SetNativeSize();
            
            _playerEyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(curSkin.Skin.EyeSprite, SkinManager.SpriteResolution.HIRES);
            _playerEyeImage.SetNativeSize();

            // Skin colours are stored as bare hex strings; a "#" prefix is added so ColorUtility
            // can parse them, e.g. "FF8800" becomes "#FF8800". The parse result is not checked.
            ColorUtility.TryParseHtmlString ("#" + curSkin.Skin.BaseColor, out var curColorBase);
            ColorUtility.TryParseHtmlString ("#" + curSkin.Skin.SocketColor, out var curColorSocket);
            ColorUtility.TryParseHtmlString ("#" + curSkin.Skin.EyeColor, out var curColorEye);
            
            _playerBaseImage.color = curColorBase;
            _playerSocketImage.color = curColorSocket;
            _playerEyeImage.color = curColorEye;
        }
    }
}
