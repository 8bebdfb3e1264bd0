/*
 * Drives a floor spike that switches between In (collider off) and Out (collider on), either on a
 * repeating real-time cycle or on demand from a linked mechanic. Initialize must run before any
 * toggle, since it caches the collider and animator and sets the state and controller type; Start
 * subscribes to the active level's play-mode changes. Entering play starts the automatic cycle for
 * Time controllers, pausing stops it, and resuming restarts it with only the time left in the
 * interrupted phase. ExecuteMechanic is the outside entry point; it may start a countdown shown by
 * an on-screen timer, and the shared _timerIsRunning flag keeps the cycle from toggling while a
 * countdown or toggle-back runs.
 */
namespace MazeGame.Core
{
    using System.Collections;
    using MazeGame.Util.Extensions;
    using UnityEngine;
    using General.Extensions;
    using General.Util;
    using MazeGame.Managers;
    using System.Collections.Generic;
    using MazeGame.UI;

    public class SpikeMechanic : FloorPuzzleElementBaseMechanic, ILinkedMechanicInterface
    {

        [SerializeField]
        private List<SpriteRenderer> _increaseOrderSprites = default;

        /// <summary>
        /// Cloned by SetTimer for every countdown; the clone must carry a UiButtonTimer component,
        /// which receives the countdown length.
        /// </summary>
        [SerializeField]
        private GameObject _timerPrefab = default;

        private SpikeState _currentState = default;
        private SpikeController _currentController = default;

        private float _timerIn = default;
        private float _timerOut = default;

        private GameObject _currentTimer = default;
        private GameObject _timerParent = default;

        private BoxCollider2D _colliderBox = default;
        private Animator _animator = default;
        public float Damage { get; private set; }


        /// <summary>
        /// Baseline that SetSpikeDefaultState restores; ToggleSpike moves it to the new state only
        /// when the toggle is not a temporary one (_toggleAfterSet false).
        /// </summary>
        private SpikeState _defaultState = default;
        private float _timeToTurnOffAnimator = default;
        private float _timeWaitToggle = 0;
        /// <summary>
        /// Seconds the timed cycle still has to wait after a pause; zero means no wait is pending,
        /// and TimedSpikeToggle resets it to zero once its wait ends.
        /// </summary>
        private float _restartOffsetTime = 0;
        private bool _toggleAfterSet = default;
        /// <summary>
        /// For Time controllers each ExecuteMechanic call flips this, and the cycle only toggles
        /// while it is true, so a trigger pauses or resumes the automatic switching.
        /// </summary>
        private bool _isActivated = true;

        private Coroutine _waitForToggleRoutine = default;
        private Coroutine _timedToggleRoutine = default;
        /// <summary>
        /// Real-time stamps of the last toggle and of the start of a pending cycle wait;
        /// RestartTimedAutoSpikes subtracts them from the pause time to find how much wait is left.
        /// </summary>
        private float _realTimeSpikeToggled = -1;
        private float _realTimeWaitBeforeStartHasBeenStarted = -1;

        /// <summary>
        /// Set while a countdown or a toggle-back wait runs; the timed cycle skips its toggle while
        /// it is true.
        /// </summary>
        private bool _timerIsRunning = false;
        private ActiveLevel _currentActiveLevel = default;

        private void Start()
        {
            // Countdown timers are parented to the mechanic canvas so they appear in the UI layer.
            _timerParent = Manager<MenuManager>.Instance.MechanicCanvas;
            _currentActiveLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;
            // Unsubscribed in OnDestroy, so a destroyed spike receives no further mode events.
            _currentActiveLevel.OnGamePlayingModeChange += OnGamePlayModeChange;
        }

        /// <summary>
        /// A switch to PLAYING from any mode other than PAUSED counts as a level start; modes other
        /// than PLAYING and PAUSED leave the cycle running until its loop sees the change.
        /// </summary>
        private void OnGamePlayModeChange(ActiveLevel.GamePlayMode gamePlayMode)
        {
            switch (gamePlayMode)
            {
                case ActiveLevel.GamePlayMode.PLAYING:
                    // If the state after playing is paused, only in the case of timedAutoSpikes, restart
                    if (_currentActiveLevel.PreviousGamePlayMode == ActiveLevel.GamePlayMode.PAUSED)
                    {
                        if (_currentController == SpikeController.Time)
                        {
                            RestartTimedAutoSpikes(); //restart coroutine here
                        }
                    }
                    else
                    {
                        OnLevelStarted();
                    }
                    break;
                case ActiveLevel.GamePlayMode.PAUSED:
                    if (_timedToggleRoutine != null)
                    {
                        StopCoroutine(_timedToggleRoutine); //Stop coroutine is paused
                    }
                    break;
            }
        }

        private void RestartTimedAutoSpikes()
        {
            // A value below 0.001 means the pause did not interrupt a pending wait, so the
            // remaining time comes from the current phase. Toggled Out at 10.0 with a 3 second Out
            // phase and paused at 11.5 gives 10.0 + 3 - 11.5 = 1.5 seconds.
            if (_restartOffsetTime < 0.001)
            {
                float time;
                switch (_currentState)
                {
                    case SpikeState.In:
                        time = _timerIn;
                        break;

                    case SpikeState.Out:
                        time = _timerOut;
                        break;
                    // States other than In and Out fall back to the In duration.
                    default:
                        time = _timerIn;
                        break;
                }
                _restartOffsetTime = _realTimeSpikeToggled + time - levelManager.CurrentActiveLevel.LevelPausedSince;
            }
            else
            {
                // The pause interrupted a pending wait, so the part already waited is removed:
                // with 1.5 seconds pending, a wait started at 20.0 and a pause at 20.5, 1.0 second
                // remains.
                _restartOffsetTime -= levelManager.CurrentActiveLevel.LevelPausedSince - _realTimeWaitBeforeStartHasBeenStarted;
            }

            // A result of zero or less makes the routine skip its wait and toggle at once.
            _timedToggleRoutine = StartCoroutine(TimedSpikeToggle(_restartOffsetTime));
        }

        private void OnDestroy()
        {
            if (_currentActiveLevel != null)
            {
                _currentActiveLevel.OnGamePlayingModeChange -= OnGamePlayModeChange;
            }
        }

        /// <summary>
        /// Only Time controllers start anything here; Interactable spikes wait for ExecuteMechanic.
        /// </summary>
        public void OnLevelStarted()
        {
            switch (_currentController)
            {
                case SpikeController.Time:
                    _timedToggleRoutine = StartCoroutine(TimedSpikeToggle());
                    break;
            }
        }

        public void Initialize(SpikeState curState, string id, float timerIn, float timerOut, SpikeController controller, float damage)
        {
            Id = id;
            // Collider and animator are cached here, so the object needs a BoxCollider2D and an
            // Animator before any toggle runs.
            _colliderBox = GetComponent<BoxCollider2D>();
            _animator = GetComponent<Animator>();
            _defaultState = curState;
            _timerIn = timerIn;
            _timerOut = timerOut;
            Damage = damage;
            _currentState = curState;
            _currentController = controller;

            //for the ground stuff
            switch (_currentState)
            {
                // In plays SpikeIn with the collider disabled and Out plays SpikeOut with it
                // enabled, the same mapping ToggleSpike and SetSpikeDefaultState use.
                case SpikeState.In:
                    LayerMask.NameToLayer(Layermasks.Default.ToString());
                    _animator.Play("SpikeIn");
                    _colliderBox.enabled = false;
                    break;

                case SpikeState.Out:
                    LayerMask.NameToLayer(Layermasks.BlockBox.ToString());
                    _animator.Play("SpikeOut");
                    _colliderBox.enabled = true;
                    break;
            }



            switch (_currentController)
            {
                case SpikeController.Time:
                    // A Time spike starts active so the cycle toggles from its first step.
                    _isActivated = true;
                    break;
            }
        }

        /// <summary>
        /// Replaces any countdown already on screen with a new one of time seconds.
        /// </summary>
        public void SetTimer(float time)
        {
            if (_currentTimer != null)
            {
                Destroy(_currentTimer);
            }

            _timerIsRunning = true;
            // Time controllers only wait, which blocks the automatic cycle for time seconds;
            // Interactable controllers flip the spike when the wait ends.
            switch (_currentController)
            {
                case SpikeController.Time:
                    _waitForToggleRoutine = StartCoroutine(ToggleSpikeAfter(time, false));
                    break;

                case SpikeController.Interactable:
                    _waitForToggleRoutine = StartCoroutine(ToggleSpikeAfter(time, true));
                    break;
            }

            // The timer graphic is placed at the spike's world position at half the spike's scale.
            _currentTimer = Instantiate(_timerPrefab, this.transform.position, Quaternion.identity, _timerParent.transform);
            _currentTimer.transform.localScale = this.transform.localScale / 2;
            _currentTimer.transform.SetParent(_timerParent.transform);
            _currentTimer.GetComponent<UiButtonTimer>().StartTimer(time);
        }

        public void ExecuteMechanic(bool toggleAfterShoot, float time)
        {
            if (_currentTimer != null)
            {
                Destroy(_currentTimer);
            }

            // A positive time while a countdown runs restarts that countdown and returns early, so
            // the spike is not toggled or its activation flipped again.
            if (time > 0)
            {
                if (_timerIsRunning)
                {
                    _timerIsRunning = false;
                    if (_waitForToggleRoutine != null)
                        StopCoroutine(_waitForToggleRoutine);
                    SetTimer(time);
                    return;
                }

                SetTimer(time);
            }
            else
            {
                // With no time the running flag is cleared so the cycle may toggle again.
                if (_timerIsRunning)
                {
                    _timerIsRunning = false;
                }
            }


            _toggleAfterSet = toggleAfterShoot;


            switch (_currentController)
            {
                case SpikeController.Time:
                    _isActivated = !_isActivated; //Only toggle and let the coroutine manage the toggle
                    break;


                case SpikeController.Interactable: //kontrolliert - manual
                    // For a temporary toggle the spike is first put back into its default state,
                    // so the toggle moves away from the baseline and the follow-up toggle returns
                    // to it.
                    if (toggleAfterShoot)
                    {
                        SetSpikeDefaultState(); // this reset the state based on the default choosen, so it toggle.
                    }
                    ToggleSpike(toggleAfterShoot);
                    break;
            }
        }
        public void ToggleSpike(bool toggleAfter)
        {
            // Stamped so a later pause can compute how much of the current phase remains.
            _realTimeSpikeToggled = Time.realtimeSinceStartup;
            _animator.enabled = true;
            _timerIsRunning = true;
            switch (_currentState)
            {
                case SpikeState.In:
                    // The effect sound is muted while any popup is open.
                    if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                    {
                        Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameSpikeDeadly);
                    }

                    LayerMask.NameToLayer(Layermasks.BlockBox.ToString());
                    _colliderBox.enabled = true;

                    // The clip length becomes the wait before the toggle back when toggleAfter is
                    // true.
                    _timeToTurnOffAnimator = Utility.AnimationLength(_animator, "SpikeOut");
                    _animator.Play("SpikeOut");

                    _currentState = SpikeState.Out;
                    // A temporary toggle leaves the baseline unchanged; a permanent one makes the
                    // new state the default.
                    if (!_toggleAfterSet)
                    {
                        _defaultState = SpikeState.Out;
                    }
                    break;

                case SpikeState.Out:
                    if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                    {
                        Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameSpikeFriendly);
                    }
                    LayerMask.NameToLayer(Layermasks.Default.ToString());
                    _colliderBox.enabled = false;

                    _timeToTurnOffAnimator = Utility.AnimationLength(_animator, "SpikeIn");
                    _animator.Play("SpikeIn");

                    _currentState = SpikeState.In;

                    if (!_toggleAfterSet)
                    {
                        _defaultState = SpikeState.In;
                    }
                    break;
            }

            // A toggle-back waits one animation length and then flips again through
            // ToggleSpikeAfter, replacing any pending wait.
            if (toggleAfter)
            {
                _timeWaitToggle = _timeToTurnOffAnimator;
                if (_waitForToggleRoutine != null)
                    StopCoroutine(_waitForToggleRoutine);
                _waitForToggleRoutine = StartCoroutine(ToggleSpikeAfter(_timeWaitToggle, true));
            }
            else
            {
                _timerIsRunning = false;
            }
        }

        /// <summary>
        /// Snaps straight to the baseline state with no sound and without updating
        /// _realTimeSpikeToggled.
        /// </summary>
        private void SetSpikeDefaultState()
        {
            switch (_defaultState)
            {
                case SpikeState.In:
                    LayerMask.NameToLayer(Layermasks.Default.ToString());
                    _animator.Play("SpikeIn");
                    _colliderBox.enabled = false;
                    break;

                case SpikeState.Out:
                    LayerMask.NameToLayer(Layermasks.BlockBox.ToString());
                    _animator.Play("SpikeOut");
                    _colliderBox.enabled = true;
                    break;
            }
            _currentState = _defaultState;
        }

        /// <summary>
        /// Counts scaled frame time, so unlike the real-time cycle it slows or stops with
        /// Time.timeScale; the &lt;= test makes it last at least one frame even for a zero length.
        /// </summary>
        private IEnumerator ToggleSpikeAfter(float lenght, bool shouldToggle)
        {
            _timerIsRunning = true;
            float totalTime = 0;
            while (totalTime <= lenght)
            {
                totalTime += Time.deltaTime;
                yield return null;
            }

            _timerIsRunning = false;
            if (shouldToggle)
            {
                // This flip passes false, so it never schedules another toggle-back.
                ToggleSpike(false);
            }
            _waitForToggleRoutine = null;
        }

        /// <summary>
        /// Optional real-time first wait used when resuming after a pause; its start is stamped for
        /// the pause arithmetic.
        /// </summary>
        private IEnumerator TimedSpikeToggle(float timeBeforeStart = 0f)
        {
            if (timeBeforeStart > 0)
            {
                _realTimeWaitBeforeStartHasBeenStarted = Time.realtimeSinceStartup;
                yield return new WaitForSecondsRealtime(timeBeforeStart);
            }

            // Clearing both marks the pending wait as finished, so the next pause takes the
            // phase-based branch.
            _restartOffsetTime = _realTimeWaitBeforeStartHasBeenStarted = 0;
            // Each pass toggles first and then waits the duration of the new state, and the mode
            // is checked only after each wait. Starting In with 2 and 3 second phases, the spike
            // goes Out at once, back In after 3 seconds, and Out again after 2.
            while (_currentActiveLevel.CurrentGamePlayMode == ActiveLevel.GamePlayMode.PLAYING)
            {
                if (!_timerIsRunning && _isActivated)
                    ToggleSpike(false);
                switch (_currentState)
                {
                    case SpikeState.In:
                        yield return new WaitForSecondsRealtime(_timerIn);
                        break;

                    case SpikeState.Out:
                        yield return new WaitForSecondsRealtime(_timerOut);
                        break;
                }
            }
        }

        public void GoDefaultState()
        {
        }
    }
}
