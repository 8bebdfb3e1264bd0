/*
 * Drives in-game tutorial overlays: a mascot panel with speech text, a blinking eye and a talking
 * mouth, plus an animated hand that shows either a tap or a swipe. StartAnimationClippy slides the
 * panel in, grows the text panel and then calls SetInformation. EnableHandAnimation sets up the
 * hand loop for the given tutorial type. Player input arrives through the pointer-down event
 * trigger or, for the Move type, is polled in Update as a rightward swipe. CompleteTutorial is the
 * single exit path: it logs reading time, unhooks listeners, re-enables player movement, stops
 * tweens and looping coroutines, and closes the popups.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using General.Extensions;
using General.Util;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// 0.2; despite the name, this value is used as a tween duration and as a blink scale
        /// factor rather than as a click distance.
        /// </summary>
        private const float MAXIMUM_CLICK_DISTANCE_IN_CM = 0.2f;

        [SerializeField] private TextMeshProUGUI _txtMessage;
        [SerializeField] private I2.Loc.Localize _localize;
        [SerializeField] private Animator _animatorHand;
        [SerializeField] private RectTransform _pnlBoundariesRectTransform;
        [SerializeField] private RectTransform _dragHand;

        [SerializeField] private RectTransform _pnlClippyAndText;
        [SerializeField] private RectTransform _pnlClippyTransform;
        [SerializeField] private Transform _pnlText;
        [SerializeField] private List<Sprite> _mouthSprites;
        [SerializeField] private Image _mouthImage;
        [SerializeField] private RectTransform _eyeTransform;

        /// <summary>
        /// Coroutine handles are stored so the self-restarting loops can be stopped; each loop
        /// overwrites its handle with its newest instance.
        /// </summary>
        private Coroutine _mouthSpriteChange;

        private Coroutine _handClicking;

        private Coroutine _handSwiping;

        private Coroutine _blinkEye;

        /// <summary>
        /// On-screen Y the panel rests at, captured in Awake; it is used as the slide target when
        /// StartAnimationClippy gets no explicit Y.
        /// </summary>
        private float _startYPositionClippy;

        /// <summary>
        /// Set once the text is showing, either through SetInformation or through
        /// FastForwardTutorial; a tap before that fast-forwards the intro instead of closing the
        /// tutorial.
        /// </summary>
        private bool _tutorialShowedCompletely;

        private bool _didFastForward;

        private bool _canSkip = true;

        private TutorialType _currentTutorialType;

        private Vector2 _startClickPosition;
        private Vector2 _posToCheckFrom;

        private Vector2 _startDragPosition;
        
        /// <summary>
        /// Realtime timestamp at which the text panel started appearing; -1 means no reading time
        /// is pending for analytics.
        /// </summary>
        private float textShownToUser = -1f;

        private bool _isSwiping;

        private int _levelToLoad;
        private int _bonusLevelToLoad;
        private LevelSelectionScreen _levelSelection;
        private MoveBoxMechanic _moveBox;

        private enum SwipeDirection
        {
            LEFT,
            RIGHT,
            UP,
            DOWN
        }

        private void Awake()
        {
            _startYPositionClippy = _pnlClippyAndText.position.y;
        }

        public void Update()
        {
            // Only the Move tutorial needs per-frame polling, because a swipe has to be tracked
            // across frames.
            switch (_currentTutorialType)
            {
                case TutorialType.Move:
                    SwipeTutorialStep(SwipeDirection.RIGHT, Vector2.right);
                    break;
            }
        }

        public void EventTriggerTutorialPointerDown()
        {
            switch (_currentTutorialType)
            {
                case TutorialType.Move:
                    // Move is handled by swipe polling in Update, so a plain tap does nothing
                    // here.
                    break;
                case TutorialType.MoveBoxUndo:
                    ClickOnScreen();
                    break;
                case TutorialType.UnlockBonus:
                    // Within 1.5 cm of the hand the bonus level is loaded; the tutorial is
                    // completed either way, so a tap anywhere dismisses it.
                    if (Vector2.Distance(_dragHand.transform.position, Input.mousePosition) < Utility.CentimetersToPixels(1.5f))
                    {
                        _levelSelection.LoadLevel(_levelToLoad, _bonusLevelToLoad, 1);
                    }

                    CompleteTutorial();
                    break;
                default:
                    ClickOnScreen();
                    break;
            }
        }

        public void EventTriggerTutorialPointerUp()
        {
        }

        private void ClickOnScreen()
        {
            if (!_tutorialShowedCompletely)
            {
                FastForwardTutorial();
            }
            else
            {
                if (_canSkip)
                {
                    CompleteTutorial();
                }
            }
        }

        private void ClickOnTutorialItem()
        {
            CompleteTutorial();
        }
        
        private void SwipeTutorialStep(SwipeDirection neededDirection, Vector2 moveDirection)
        {
            // A new press restarts tracking from the current pointer position.
            if (Input.GetMouseButtonDown(0))
            {
                _startDragPosition = Input.mousePosition;
                _isSwiping = true;
            }

            if (_isSwiping)
            {
                // Each frame the drag from the start point must point within 35° of the needed
                // direction. Otherwise the start point moves to the current pointer, so only a
                // roughly straight stretch of movement counts toward the distance.
                if (IsCorrectDirectionSwipe(neededDirection))
                {
                    if (IsValidDistance())
                    {
                        _isSwiping = false;
                        // The tutorial is completed before the move, because CompleteTutorial sets
                        // MoveIsNotAllowed back to false.
                        CompleteTutorial();
                        // The swipe both ends the tutorial and performs the move it demonstrated.
                        Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MovePlayerInDirection(moveDirection);
                    }
                }
                else
                {
                    _startDragPosition = Input.mousePosition;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Releasing the pointer clears tracking, so a swipe has to finish within a single
                // press.
                _startDragPosition = Vector2.zero;
                _isSwiping = false;
            }
        }

        /// <summary>
        /// Stores the level the UnlockBonus tutorial loads when the hand is tapped; it must be
        /// called before that tutorial is shown.
        /// </summary>
        public void SetLevelToload(int levelNr, int bonusNr, LevelSelectionScreen levelSelectionScreen)
        {
            _levelToLoad = levelNr;
            _bonusLevelToLoad = bonusNr;
            _levelSelection = levelSelectionScreen;
        }

        public void EnableHandAnimation(Vector3 newPosition, TutorialType tutorialType)
        {
            _currentTutorialType = tutorialType;
            _dragHand.transform.parent.gameObject.SetActive(true);

            switch (_currentTutorialType)
            {
                case TutorialType.Move:
                {
                    //find the next position to swipe towards
                    Vector3 startPos = Camera.main.WorldToScreenPoint(newPosition);
                    // newPosition is a world position and is converted to screen space, since the
                    // hand is a UI element.
                    _dragHand.transform.position = startPos;

                    var tileSize = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize;
                    // The swipe target is two tiles to the right of the start, e.g. with TileSize
                    // 1 it is newPosition + (2, 0, 0), matching the rightward swipe Update checks
                    // for.
                    Vector3 secondPosWorld = newPosition + Vector3.right * 2 * tileSize;
                    Vector3 secondPos = Camera.main.WorldToScreenPoint(secondPosWorld);

                    // Passing Vector3.zero as the end position makes HandSwipe use only the single
                    // start-to-mid leg.
                    _handSwiping = StartCoroutine(HandSwipe(startPos, secondPos, Vector3.zero));
                    break;
                }
                default:
                {
                    // Other types move the hand from the screen origin to the target over 0.6 s
                    // and play one click, then HandClickWaitTime repeats clicks: first after the
                    // click length plus 3 s, then plus 2 s each time.
                    _dragHand.transform.position = new Vector3(0, 0, 0);
                    Vector3 midPos = Camera.main.WorldToScreenPoint(newPosition);
                    _dragHand.DOMove(midPos, 0.6f).OnComplete(ClickFinger);
                    _handClicking = StartCoroutine(HandClickWaitTime(3f));
                    break;
                }
            }
        }

        public void PressFinger()
        {
            _animatorHand.Play("Hold");
        }

        public void ReleaseFinger()
        {
            _animatorHand.Play("Release");
        }

        public void ClickFinger()
        {
            _animatorHand.Play("Click");
        }

        public void StartAnimationClippy(Sprite imageToShow, TutorialType currentType, bool skipable, float positionYToGo = 0f)
        {
            _tutorialShowedCompletely = false;
            _canSkip = skipable;
            _currentTutorialType = currentType;

            _pnlClippyAndText.gameObject.SetActive(false);
            _pnlText.gameObject.SetActive(false);

            //show the panel
            float yToGO = 0f;
            // A Y of 0 means "use the default", so 0 itself cannot be chosen as the target
            // position.
            if (positionYToGo != 0f)
            {
                yToGO = positionYToGo;
            }
            else
            {
                yToGO = _startYPositionClippy;
            }

            // The panel starts one panel-height above the top of the screen, so the 0.5 s OutBack
            // slide brings it in from off-screen with a small overshoot.
            _pnlClippyAndText.position = new Vector3(_pnlClippyAndText.transform.position.x, Screen.height + _pnlClippyAndText.sizeDelta.y, _pnlClippyAndText.transform.position.z);
            _pnlClippyAndText.gameObject.SetActive(true);

            _pnlClippyAndText.DOMoveY(yToGO, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                _blinkEye = StartCoroutine(BlinkEye());
                //inflate the text panel
                float oldXScale = _pnlText.localScale.x;
                // The text panel is squeezed to zero width and then tweened back to its original X
                // scale; SetInformation runs only when that finishes.
                _pnlText.localScale = new Vector3(0, _pnlText.localScale.y, _pnlText.localScale.z);

                _pnlText.gameObject.SetActive(true);
                _txtMessage.gameObject.SetActive(false);

                _pnlText.DOScaleX(oldXScale, MAXIMUM_CLICK_DISTANCE_IN_CM).SetEase(Ease.OutBack).OnComplete(() => SetInformation(imageToShow, currentType));
                Debug.Log("Tutorial: TextReady");
                textShownToUser = Time.realtimeSinceStartup;
                    
                if (_currentTutorialType == TutorialType.MoveBoxUndo)
                {
                    MoveBoxMechanic mb = GameObject.FindWithTag(Tags.MoveBox.ToString()).GetComponent<MoveBoxMechanic>();
                    // Removing the handler before adding it prevents a double subscription if this
                    // runs twice; this branch requires an object tagged MoveBox to exist.
                    mb.OnUndo -= ClickOnTutorialItem;
                    mb.OnUndo += ClickOnTutorialItem;                        
                    _moveBox = mb;
                }
            });
        }

        public void SetInformation(Sprite imageToShow, TutorialType currentType)
        {
            _txtMessage.gameObject.SetActive(true);
            // The localization term is "Tutorial" plus the enum name, e.g. "TutorialMove" for
            // TutorialType.Move.
            _localize.Term = "Tutorial" + currentType;

            _tutorialShowedCompletely = true;

            // After a fast-forward the text is shown without starting the mouth animation.
            if (_didFastForward)
            {
                return;
            }
            string oldMessage = _txtMessage.text;
            // Starts the mouth loop with 4 as the index to avoid on the first pick.
            _mouthSpriteChange = StartCoroutine(ChangeMouthSprite(4));
            _txtMessage.text = oldMessage;
        }

        public void SetInformationInstant()
        {
            _txtMessage.gameObject.SetActive(true);
            _localize.Term = "Tutorial" + _currentTutorialType;
        }

        public void ShowBattery()
        {
            Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.gameObject.GetComponent<GameScreen>().AnimateTopBar();
        }

        private IEnumerator ChangeMouthSprite(int curIndexSprite)
        {
            yield return new WaitForSeconds(0.15f);
            // Random.Range with ints excludes the maximum, so the pick is any valid index except
            // the one currently shown, which makes the mouth change on every tick.
            int randomSpriteToPick = RandomRangeExcept(0, _mouthSprites.Count, curIndexSprite);

            _mouthImage.sprite = _mouthSprites[randomSpriteToPick];
            _mouthSpriteChange = StartCoroutine(ChangeMouthSprite(randomSpriteToPick));
        }

        private IEnumerator HandClickWaitTime(float waitTime)
        {
            // Waits for the click animation to finish plus the extra pause before clicking again.
            yield return new WaitForSeconds(Utility.AnimationLength(_animatorHand, "Click") + waitTime);
            ClickFinger();
            _handClicking = StartCoroutine(HandClickWaitTime(2f));
        }

        private IEnumerator HandSwipe(Vector3 startPosition, Vector3 midPosition, Vector3 endPosition)
        {
            _dragHand.transform.position = startPosition;
            PressFinger();

            // The move starts only after the press animation has played, and the release comes 0.7
            // s into the 0.75 s move, just before the hand arrives.
            var holdLength = Utility.AnimationLength(_animatorHand, "HandClickAnimation");
            yield return new WaitForSeconds(holdLength);

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(_dragHand.DOMove(midPosition, 0.75f));
            if (endPosition != Vector3.zero)
            {
                mySequence.Append(_dragHand.DOMove(endPosition, 0.75f));
            }

            yield return new WaitForSeconds(0.7f);

            ReleaseFinger();

            holdLength = Utility.AnimationLength(_animatorHand, "HandReleaseAnimation");
            yield return new WaitForSeconds(holdLength);

            // Restarting from the start position loops the demonstration until it is stopped.
            _handSwiping = StartCoroutine(HandSwipe(startPosition, midPosition, endPosition));
        }

        private IEnumerator BlinkEye()
        {
            // Integer Random.Range gives a 2 to 5 second pause between blinks.
            yield return new WaitForSeconds(Random.Range(2, 6));
            Sequence sequence = DOTween.Sequence();
            // The blink is four 0.1 s steps: width to 0.2 and back, then height to 0.2 and back.
            sequence.Append(_eyeTransform.DOScaleX(MAXIMUM_CLICK_DISTANCE_IN_CM, 0.1f));
            sequence.Append(_eyeTransform.DOScaleX(1f, 0.1f));
            sequence.Append(_eyeTransform.DOScaleY(MAXIMUM_CLICK_DISTANCE_IN_CM, 0.1f));
            sequence.Append(_eyeTransform.DOScaleY(1f, 0.1f));
            _blinkEye = StartCoroutine(BlinkEye());
        }

        private int RandomRangeExcept(int min, int max, int except)
        {
            int rnd = Random.Range(min, max);
            while (rnd == except)
            {
                rnd = Random.Range(min, max);
            }

            return rnd;
        }

        private bool IsCorrectDirectionSwipe(SwipeDirection neededSwipeDirection)
        {
            // The angle is measured from the dot product of the normalized drag with the axis,
            // converted to degrees. A drag of (100, 50) gives about 26.6° and passes; (50, 100)
            // gives about 63.4° and fails. A zero-length drag normalizes to zero, gives 90°, and
            // never passes.
            Vector2 dragVector = (Vector2) Input.mousePosition - _startDragPosition;

            Vector2 direction = dragVector.normalized;
            float angle = 0;
            switch (neededSwipeDirection)
            {
                case SwipeDirection.RIGHT:
                    angle = Vector2.Dot(direction, Vector2.right);
                    angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
                    if (angle < 35)
                        return true;
                    break;
                case SwipeDirection.LEFT:
                    angle = Vector2.Dot(direction, Vector2.right);
                    angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
                    // For LEFT and DOWN the angle to the opposite axis is 180 minus the measured
                    // angle, so (-100, 0) gives 180° and passes.
                    if (180 - angle < 35)
                        return true;
                    break;
                case SwipeDirection.UP:
                    angle = Vector2.Dot(direction, Vector2.up);
                    angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
                    if (angle < 35)
                        return true;
                    break;
                case SwipeDirection.DOWN:
                    angle = Vector2.Dot(direction, Vector2.up);
                    angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
                    if (180 - angle < 35)
                        return true;
                    break;
            }

            return false;
        }

        private bool IsValidDistance()
        {
            // The swipe must cover at least 0.6 cm of physical screen distance, converted to
            // pixels, so the threshold is the same on every device.
            if (Vector2.Distance(_startDragPosition, Input.mousePosition) >= Utility.CentimetersToPixels(0.6f))
            {
                return true;
            }

            return false;
        }

        private void OnDisable()
        {
            DOTween.Kill(_txtMessage);
            DOTween.Kill(_pnlClippyAndText);
            DOTween.Kill(_dragHand);

            if (_handClicking != null)
            {
                StopCoroutine(_handClicking);
            }

            if (_mouthSpriteChange != null)
            {
                StopCoroutine(_mouthSpriteChange);
            }

            if (_blinkEye != null)
            {
                StopCoroutine(_blinkEye);
            }
        }

        private void CompleteTutorial()
        {
            Debug.Log("Tutorial completed");
            // The reading time is logged at most once per shown text, after which the timestamp is
            // reset to the -1 sentinel.
            if (textShownToUser > 0f)
            {
                Debug.Log("Tutorial Looked at text for x seconds: " + (Time.realtimeSinceStartup-textShownToUser));
                string lvlNr = Regex.Replace(Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName, @"[^0-9]", "");
                AnalyticsHandler.LogDefaultDoubleActivityEvent(AnalyticsHandler.LogType.HowLongUserReadTutorialText, "LevelName", Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName, "TimeSpentReading", Time.realtimeSinceStartup-textShownToUser);
                textShownToUser = -1f;
            }
            if (_moveBox != null)
            {
                // Unsubscribing here stops a later undo from completing a tutorial that has
                // already closed.
                _moveBox.OnUndo -= ClickOnTutorialItem;
                _moveBox = null;
            }
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
            DOTween.Kill(_txtMessage);
            DOTween.Kill(_pnlClippyAndText);
            DOTween.Kill(_dragHand);

            if (_handSwiping != null)
            {
                StopCoroutine(_handSwiping);
            }

            if (_handClicking != null)
            {
                StopCoroutine(_handClicking);
            }

            if (_mouthSpriteChange != null)
            {
                StopCoroutine(_mouthSpriteChange);
            }

            if (_blinkEye != null)
            {
                StopCoroutine(_blinkEye);
            }

            _dragHand.transform.parent.gameObject.SetActive(false);
            
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        private void FastForwardTutorial()
        {
            _tutorialShowedCompletely = true;
            _didFastForward = true;
            _txtMessage.gameObject.SetActive(true);

            // Killing with complete set to true jumps each tween to its end and runs its
            // OnComplete, so the callbacks chained in StartAnimationClippy still run.
            // _didFastForward is set first so SetInformation skips the mouth animation.
            DOTween.Kill(_pnlText, true);
            DOTween.Kill(_pnlClippyAndText, true);
            DOTween.Kill(_dragHand, true);
            DOTween.Kill(_txtMessage, true);
        }

        public void Initialize(float bannerHeight)
        {
            Vector2 offset = _pnlBoundariesRectTransform.offsetMin;
            // Only the bottom inset of the boundaries panel changes, keeping the tutorial area
            // above a banner of the given height; the left inset is kept.
            _pnlBoundariesRectTransform.offsetMin = new Vector2(offset.x, bannerHeight);
        }
    }
}
