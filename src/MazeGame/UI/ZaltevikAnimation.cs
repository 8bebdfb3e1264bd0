/*
 * Animates the large player figure: a blink every BLINK_TIME seconds, and a staged swap to a new
 * skin. Update counts a timer down and calls Blink while _canAnimate is true. AnimateToNewSkin
 * clears that flag, stops any running eye tweens and the previous swap sequence, and then builds a
 * new DOTween sequence. That sequence moves the eye and then the socket off to target positions,
 * swaps their sprites and colours, fades the base colour, and brings both parts back. The flag is
 * set again when the eye's return tilt finishes, so blinking never overlaps a swap.
 */
using DG.Tweening;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class ZaltevikAnimation : MonoBehaviour
    {
        private const float BLINK_TIME = 7f;
        private const float TWEEN_TIME = 0.25f;

        [SerializeField] private RectTransform _socketTransform = null;
        [SerializeField] private RectTransform _eyeTransform = null;
        [SerializeField] private Image _baseImage = null;

        [SerializeField] private RectTransform _transformToGoSocket = null;
        [SerializeField] private RectTransform _transformToGoEye = null;

        /// <summary>
        /// Holds the swap sequence currently playing so a new swap can finish and kill it.
        /// </summary>
        private Sequence _animSequence = null;

        /// <summary>
        /// Captured in Awake as the resting heights that the eye and socket return to at the end of
        /// each swap.
        /// </summary>
        private float _defaultYPositionEye = 0f;
        private float _defaultYPositionSocket = 0f;

        private float _currentBlinkTimer = 0f;
        private bool _canAnimate = false;

        private void Awake()
        {
            _canAnimate = true;
            _defaultYPositionEye = _eyeTransform.localPosition.y;
            _defaultYPositionSocket = _socketTransform.localPosition.y;
        }

        private void Update()
        {
            if (_canAnimate)
            {
                _currentBlinkTimer -= Time.deltaTime;

                // Resetting to BLINK_TIME after each blink keeps blinks about 7 s apart while
                // animation is allowed.
                if (_currentBlinkTimer <= 0f)
                {
                    _currentBlinkTimer = BLINK_TIME;
                    Blink();
                }
            }
        }

        private void OnEnable()
        {
            // Each enable restarts the countdown, so the first blink comes a full BLINK_TIME after
            // the figure appears.
            _currentBlinkTimer = BLINK_TIME;
        }

        private void Blink()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxPlayerBlink);

            // The eye squashes to 2% height in 0.1 s and springs back in 0.1 s; if the tween is
            // killed, OnKill restores full scale so the eye is not left squashed.
            _eyeTransform.DOScaleY(0.02f, 0.1f).SetEase(Ease.InFlash).OnKill(() => { _eyeTransform.localScale = Vector3.one; })
                .OnComplete(() =>
                {
                    _eyeTransform.DOScaleY(1f, 0.1f).SetEase(Ease.OutFlash);
                });
        }

        public void AnimateToNewSkin(SkinData newSkinData)
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxChangeSkin);

            // Clears any tilt left by an interrupted swap before the new ±40° tilts, which would
            // otherwise stack.
            _eyeTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            _eyeTransform.DOKill();
            // Kill(true) completes the previous sequence before killing it, so its sprite and
            // colour callbacks still run and the parts reach their end positions.
            _animSequence.Kill(true);
            _canAnimate = false;


            // The base colour is parsed up front because DOColor needs its target when the
            // sequence is built, unlike the eye and socket colours, which are read inside their
            // callbacks.
            ColorUtility.TryParseHtmlString("#" + newSkinData.Skin.BaseColor, out Color colorBase);

            // Five steps of TWEEN_TIME each, run one after another, for 1.25 s in total.
            _animSequence = DOTween.Sequence();
            _animSequence.Append(_eyeTransform.DOLocalMoveY(_transformToGoEye.localPosition.y, TWEEN_TIME).OnPlay(
                        () =>
                        {
                            // A blendable rotation adds to the current rotation, so the −40° here
                            // and the +40° on return cancel out.
                            _eyeTransform.DOBlendableRotateBy(new Vector3(-40f, 0f, 0f), 0.2f);
                        })
                .OnComplete(() =>
                {
                    _eyeTransform.GetComponent<Image>().sprite = Manager<SkinManager>.Instance.GetSprite(newSkinData.Skin.EyeSprite,
                    SkinManager.SpriteResolution.HIRES);
                    _eyeTransform.GetComponent<Image>().SetNativeSize();

                    ColorUtility.TryParseHtmlString("#" + newSkinData.Skin.EyeColor, out Color colorEye);
                    _eyeTransform.GetComponent<Image>().color = colorEye;
                }));

            _animSequence.Append(_socketTransform.DOLocalMoveY(_transformToGoSocket.localPosition.y, TWEEN_TIME).OnComplete(() =>
            {
                _socketTransform.GetComponent<Image>().sprite = Manager<SkinManager>.Instance.GetSprite(newSkinData.Skin.SocketSprite,
                SkinManager.SpriteResolution.HIRES);
                _socketTransform.GetComponent<Image>().SetNativeSize();

                ColorUtility.TryParseHtmlString("#" + newSkinData.Skin.SocketColor, out Color colorSocket);
                _socketTransform.GetComponent<Image>().color = colorSocket;
            }));

            _animSequence.Append(_baseImage.DOColor(colorBase, TWEEN_TIME));

            // The socket and then the eye return in the reverse of the order they left, so the eye
            // is last back.
            _animSequence.Append(_socketTransform.DOLocalMoveY(_defaultYPositionSocket, TWEEN_TIME));

            _animSequence.Append(_eyeTransform.DOLocalMoveY(_defaultYPositionEye, TWEEN_TIME).OnPlay(
                    () =>
                    {
                        // Blinking resumes only when the final tilt finishes, not when the
                        // sequence ends.
                        _eyeTransform.DOBlendableRotateBy(new Vector3(40f, 0f, 0f), 0.2f).OnComplete(() => { _canAnimate = true; });
                    }));
        }
    }
}
