/*
 * Drives a wall turret that fires projectiles along the direction from its transform to its first
 * child. Initialize must run first to set fire rate, speed, damage and enabled state. A fire rate
 * above zero makes it an auto turret whose ShootAutoTurrets coroutine fires every interval in real
 * time; other turrets fire once per ExecuteMechanic call. Start subscribes to the level's
 * play-mode event: pausing stops the coroutine, and resuming recomputes the remaining wait from
 * recorded real-time stamps so the firing rhythm carries across the pause. Each shot squashes the
 * barrel with a tween and spawns the projectile when the tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MazeGame.Managers;
using MazeGame.UI;
using UnityEngine;
namespace MazeGame.Core
{
    public class WallTurretMechanic : WallPuzzleElementBaseMechanic, ILinkedMechanicInterface
    {
        

//Serialized fields
#pragma warning disable 649
[SerializeField] private GameObject _projectilePrefab;
[SerializeField] private GameObject _barrelObject;
[SerializeField] private SpriteRenderer _imgHighlight;
[SerializeField] private SpriteRenderer _imgLedLight;
[SerializeField] private List<SpriteRenderer> _increaseOrderSprites;
[SerializeField] private GameObject _timerPrefab;
#pragma warning restore 649        
//Private fields
private  Coroutine _turretCoRoutine;
/// <summary>
/// Seconds between auto shots; a value above zero also marks the turret as timed in Initialize.
/// </summary>
private  float     _fireRateSec;
private  bool      _turretEnabled;
private  float     _bulletSpeed;
private  float     _damage;
private  Vector2   _direction;
/// <summary>
/// Set by Initialize when the fire rate is above zero; selects between the auto-fire loop and
/// single shots in ExecuteMechanic.
/// </summary>
private bool       _timedTurret;
/// <summary>
/// Enabled state passed to Initialize, restored by GoDefaultState.
/// </summary>
private bool       _defaultEnabled;
private GameObject _currentTimer;
private GameObject _timerParent;
/// <summary>
/// Guards ShootTimedTurret against starting a second countdown while one is pending.
/// </summary>
private bool _timerIsRunning;
private float _RealTimeProjectileSpawned = -1f; //Real time at which the last projectile was spawned
/// <summary>
/// Remaining real-time wait before the next shot after resuming from a pause; zero means no partial
/// wait is pending. ShootAutoTurrets clears it once a wait completes, so it stays non-zero only
/// when a pause interrupts that wait.
/// </summary>
private float restartOffsetTime;
private float _RealTimeWaitBeforeStartHasBeenStarted = -1f; //Real time at which the wait before the first shot was started
    
private ActiveLevel _currentActiveLevel;

        public string Id { get; private set; }

        /// <summary>
        /// Until this runs the fire rate is zero and the turret acts as non-timed. The LED is
        /// switched off only for a timed turret that starts disabled.
        /// </summary>
        public void Initialize(float fireRateSec, bool turretEnabled,float startTimeOffset, float bulletSpeed, string _id, float damage)
        {
           
            _fireRateSec = fireRateSec;
            

            if (_fireRateSec > 0f)
                _timedTurret = true;

            _turretEnabled = turretEnabled;

            if (!_turretEnabled && _timedTurret)
            {
                _imgLedLight.enabled = false;
            }
            
            _defaultEnabled = turretEnabled;

            _bulletSpeed = bulletSpeed;

            _damage = damage;
            Id      = _id;
        }


        private void Start()
        {
            _timerParent = Managers.Manager<MenuManager>.Instance.MechanicCanvas;
            // The first child also serves as the muzzle position in SpawnProjectile.
            _direction          = (transform.GetChild(0).transform.position - transform.position).normalized;
            _currentActiveLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;
            // Unsubscribed in OnDestroy so the level does not keep calling into a destroyed
            // turret.
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange += OnGamePlayModeChange;

            
        }


        private void OnDestroy()
        {

            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange -= OnGamePlayModeChange;
            // Killing tweens on both transforms stops the barrel tween, so its OnComplete callback
            // cannot spawn a projectile after the turret is gone.
            transform.DOKill();
            _barrelObject.transform.DOKill();
        }
        
        

        private void OnGamePlayModeChange(ActiveLevel.GamePlayMode gamePlayMode)
        {
            switch (gamePlayMode)
            {
                case ActiveLevel.GamePlayMode.PLAYING:
                {

                    // Resuming from a pause continues the interrupted rhythm; any other previous
                    // mode is treated as a fresh level start.
                    if (_currentActiveLevel.PreviousGamePlayMode == ActiveLevel.GamePlayMode.PAUSED)
                    {
                        if (_turretEnabled && _timedTurret)
                        {
                            RestartShootAutoTurrets();
                        }
                    }
                    else
                    {
                        // Starts the loop only for timed turrets; a disabled turret leaves the
                        // loop at once because the loop checks _turretEnabled.
                        StartTurretShootingAfterLevelStart();

                    }

                    break;
                }
                case ActiveLevel.GamePlayMode.PAUSED:
                {
                    // Stopping mid-wait leaves restartOffsetTime and the timestamps untouched,
                    // which RestartShootAutoTurrets relies on.
                    if (_turretCoRoutine != null)
                        StopCoroutine(_turretCoRoutine);
                    break;
                }
            }
        }

        private void RestartShootAutoTurrets()
        {
            // Zero means the pause fell between shots, so the wait is last shot time plus fire
            // rate minus LevelPausedSince, e.g. shot at 10, rate 3, LevelPausedSince 11 gives 2 s.
            // Otherwise a pause cut short an earlier resume wait and the part already waited is
            // subtracted, e.g. a 2 s wait started at 20 with LevelPausedSince 20.5 leaves 1.5 s.
            if (restartOffsetTime < 0.001f)
            {
                restartOffsetTime = _RealTimeProjectileSpawned + _fireRateSec - Manager<LevelManager>.Instance.CurrentActiveLevel.LevelPausedSince;
            }
            else
            {
                restartOffsetTime -= Manager<LevelManager>.Instance.CurrentActiveLevel.LevelPausedSince - _RealTimeWaitBeforeStartHasBeenStarted;
            }

            _turretCoRoutine = StartCoroutine(ShootAutoTurrets(restartOffsetTime));
        }
        


        
        /// <summary>
        /// Waits timeBeforeStart real seconds when positive, then fires at once and every
        /// _fireRateSec while the turret is enabled and the level is playing. A zero or negative
        /// delay fires immediately. Real-time waits keep the rhythm independent of Time.timeScale.
        /// </summary>
        private IEnumerator ShootAutoTurrets(float timeBeforeStart = 0f)
        {
            if (timeBeforeStart > 0f)
            {
                _RealTimeWaitBeforeStartHasBeenStarted = Time.realtimeSinceStartup;
                yield return new WaitForSecondsRealtime(timeBeforeStart);
            }

            // Reached only after the wait finishes, so both values are cleared and the next pause
            // computes from the last shot time instead.
            restartOffsetTime = _RealTimeWaitBeforeStartHasBeenStarted = 0f;
            while (_turretEnabled && _currentActiveLevel.CurrentGamePlayMode == ActiveLevel.GamePlayMode.PLAYING)
            {
                // Recorded before the shot so a later pause can work out how much of the interval
                // is left.
                _RealTimeProjectileSpawned = Time.realtimeSinceStartup;
                
                SpawnProjectile();

                yield return new WaitForSecondsRealtime(_fireRateSec);
            }
        }

        /// <summary>
        /// Counts down with an on-screen timer, fires once, then flips the enabled state; a call
        /// while a countdown runs returns immediately.
        /// </summary>
        private IEnumerator ShootTimedTurret(float time)
        {

            if (_timerIsRunning)
                yield break;
                
            _timerIsRunning = true;
            SetTimer(time);
            yield return new WaitForSecondsRealtime(time);
            SpawnProjectile();
            ToggleTurret();
            _timerIsRunning = false;
        }
        
        private void StartTurretShootingAfterLevelStart()
        {
            if (_timedTurret)
                _turretCoRoutine = StartCoroutine(ShootAutoTurrets());
        }

        public void SetTimer(float time)
        {
            
            if(_currentTimer != null)
                Destroy(_currentTimer);

            _timerIsRunning = true;
            
            // Spawned under the mechanic canvas at the turret position and scaled to half the
            // turret parent's scale.
            _currentTimer = Instantiate(_timerPrefab, transform.position,Quaternion.identity, _timerParent.transform);

            _currentTimer.transform.localScale = transform.parent.localScale / 2;
            
            _currentTimer.transform.SetParent(_timerParent.transform);

            _currentTimer.GetComponent<UiButtonTimer>().StartTimer(time);
        }


        //Execute turret 
        public void ExecuteMechanic(bool toggleAfterShoot, float time)
        {
            // Any visible countdown timer is removed before acting.
            if (_currentTimer != null) Destroy(_currentTimer);
            
            // Timed turrets switch between firing and idle; others fire a single shot, with the
            // button sound played only when no popup is open.
            if (_timedTurret)
            {
                ToggleTurret();
                
                if (_turretEnabled)
                {
                    _turretCoRoutine = StartCoroutine(ShootAutoTurrets());
                }

                else
                {
                    StopCoroutine(_turretCoRoutine);
                }
                
            }
            else
            {
                if (Managers.Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                {
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameTurretShootOnceByButton, 1f);
                }
                    
                SpawnProjectile();
            }
        }



        public void GoDefaultState()
        {
            _turretEnabled = _defaultEnabled;
        }
        private void ToggleTurret()
        {
            // Flips the flag, sets the LED to match and plays the activate or deactivate sound
            // unless a popup is showing.
            if (_turretEnabled)
            {
                _imgLedLight.enabled = false;
                _turretEnabled = false;
                if (MenuManager.Instance.GetCurrentPopUp() == null)
                {
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameTurretDeActivate);
                }
            }

            else
            {
                _imgLedLight.enabled = true;
                _turretEnabled = true;
                if (Managers.Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                {
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameTurretActivate);
                }
                
            }
        }
        
        private void SpawnProjectile()
        {
            
            // Recomputed each shot so a turret that has rotated since Start fires along its
            // current facing.
            _direction = (transform.GetChild(0).transform.position - transform.position).normalized;
            // The barrel squashes to half its X scale over 0.07 s; the projectile appears at the
            // muzzle child only when that tween completes.
            _barrelObject.transform.DOScaleX(0.5f, 0.07f).OnComplete(() =>
            {
                var level = Manager<LevelManager>.Instance.CurrentActiveLevel;
                // No projectile is spawned once there is no active level or the player has
                // finished it.
                if (level != null && !level.Properties.Player.LevelFinished)
                {
                    var g = Instantiate(_projectilePrefab, transform.GetChild(0).transform.position,
                        Quaternion.identity);
                    g.GetComponent<ProjectileMechanic>()
                        .SetupProjectile(_direction,  _bulletSpeed, _damage);
                    // Registered with the level, which tracks moving projectiles.
                    level.AddMovingProjectile(g);
                    _barrelObject.transform.DOScaleX(1f, 0.5f);
                }
            });
        }

    }
}
