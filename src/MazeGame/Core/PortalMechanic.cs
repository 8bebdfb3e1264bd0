/*
 * Drives a toggleable portal tile that links to one destination portal and tints its first child
 * with the link colour. Its animator on the second child plays "PortalOpen" or "PortalClose" when
 * the portal is switched, and Update switches the animator off once a countdown runs out.
 * ExecuteMechanic flips the on/off state together with the trigger collider. In hint mode it can
 * spawn hint badges, and a highlight raises the listed sprites' sorting order while the highlight
 * sprite fades in. Initialize must run before Start, because Start reads the initial state it
 * stores.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MazeGame.Managers;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace MazeGame.Core
{
    public class PortalMechanic : FloorPuzzleElementBaseMechanic, ILinkedMechanicInterface
    {
        [SerializeField] private SpriteRenderer _imgHighlight;
        [SerializeField] private List<SpriteRenderer> _increaseOrderSprites;
        [SerializeField] private ParticleSystem _teleportParticle;

        [SerializeField] private List<ParticleSystem> _particlesToScale;

        private Coroutine _disableHighLightWait;
        
        public bool CanTeleport { get; set; }

        private Animator _portalAnim;

        private string[] _destinationPortalIds;
        private bool _stateOn;

        public int CurrentDestinationIndex { get; set; }

        public Color LinkedColor { get; private set; }

        private bool _isAnimating;

        private float _lengthAnimation;

        private float _currentTimeAnimation;
       
        private PortalMechanic _destinationPortal;

        private GameObject _hintBadge;
        private HintBadgeManager _hintBadgeManager;

        /// <summary>
        /// Stores the destination portal and starting state and applies the link colour to the
        /// first child's sprite. Start reads _stateOn afterwards, so the portal's initial animation
        /// and collider depend on this call coming first.
        /// </summary>
        public void Initialize(string id, PortalMechanic desitinationPortal, bool stateOn, Color linkedColor)
        {
            _destinationPortal = desitinationPortal;
    
            _stateOn = stateOn;

            LinkedColor = linkedColor;

            transform.GetChild(0).GetComponent<SpriteRenderer>().color = LinkedColor;
        }
        private void Start()
        {
            _portalAnim = transform.GetChild(1).GetComponent<Animator>();
            // The countdown for each open or close animation is the "PortalOpen" clip length plus
            // 0.5 s; for example, a 1 s clip keeps the animator running for 1.5 s.
            _lengthAnimation = General.Util.Utility.AnimationLength(_portalAnim, "PortalOpen") + 0.5f;
            CanTeleport = true; 
                
            if (!_stateOn)
            {
                GetComponent<CircleCollider2D>().enabled = false;
                DisablePortal();
            }
            else
            {
                GetComponent<CircleCollider2D>().enabled = true;
                EnablePortal();
            }

            // A portal that starts on restarts the open animation and keeps the animator running
            // for 3 s, overriding the countdown that EnablePortal just set.
            if (_stateOn)
            {
                _portalAnim.enabled = true;
                _isAnimating = true;
                _currentTimeAnimation = 3;
                _portalAnim.Play("PortalOpen");
            }

            // Particle sizes follow the portal's x scale: a start size of 2 on a portal scaled 0.5
            // becomes 1. The value is read from startSize.constant.
            foreach (var portalParticle in _particlesToScale)
            {
                var main = portalParticle.main;
                var scale = transform.localScale.x * main.startSize.constant;
                main.startSize = scale;
            }
        }

        /// <summary>
        /// Counts down the time set by EnablePortal, DisablePortal or OnEnable and disables the
        /// animator at zero, so it stops advancing on its last pose.
        /// </summary>
        private void Update()
        {
            if (_isAnimating)
            {
                _currentTimeAnimation -= Time.deltaTime;
                if (_currentTimeAnimation <= 0)
                {
                    _isAnimating = false;
                    _portalAnim.enabled = false;
                }              
            }
        }
        
        public void SetTimer(float time)
        {
        }

        /// <summary>
        /// Toggles the portal: an open portal loses its trigger collider and plays the close
        /// animation, a closed one regains it and opens. The sound plays only while no menu pop-up
        /// is shown.
        /// </summary>
        public void ExecuteMechanic(bool toggleAfterShoot, float time)
        {
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(
                    Manager<AudioManager>.Instance.sfxGamePortalOpenClose, 1f, 0f);
            }
            if (_stateOn)
            {
                GetComponent<CircleCollider2D>().enabled = false;
                DisablePortal();
                _stateOn = false;
            }
            else
            {
                GetComponent<CircleCollider2D>().enabled = true;
                EnablePortal();
                _stateOn = true;
            }
        }

        public void GoDefaultState()
        {
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            // A collider tagged Player leaving the trigger sets CanTeleport back to true.
            if (collider.tag == General.Extensions.Tags.Player.ToString())
            {
                CanTeleport = true;
            }
        }

        public void EnablePortal()
        {
            _portalAnim.enabled = true;
            _isAnimating = true;
            _currentTimeAnimation = _lengthAnimation;
            _portalAnim.Play("PortalOpen");
        }

        public void DisablePortal()
        {
            _portalAnim.enabled = true;
            _isAnimating = true;
            _currentTimeAnimation = _lengthAnimation;
            _portalAnim.Play("PortalClose");
        }
        
        /// <summary>
        /// Coroutine that plays the close animation, waits 0.5 s, then plays the open animation.
        /// The caller has to start it with StartCoroutine.
        /// </summary>
        public IEnumerator DisableEnablePortal()
        {
            _portalAnim.PlayInFixedTime("PortalClose");
            yield return new WaitForSeconds(0.5f);
            _portalAnim.Play("PortalOpen");
        }
        /// <summary>
        /// Re-enabling the object replays the animation that matches the current state, because the
        /// animator may have been left disabled. Before Start has cached the animator this does
        /// nothing.
        /// </summary>
        private void OnEnable()
        {
            if (_portalAnim != null)
            {
                _portalAnim.enabled = true;
                _isAnimating = true;
                _currentTimeAnimation = _lengthAnimation;
                if (_stateOn)
                {
                    _portalAnim.Play("PortalOpen");
                }
                else
                {
                    _portalAnim.Play("PortalClose");
                }
            }
        }  
        
        public PortalMechanic DestinationPortal()
        {
            return _destinationPortal;
        }

        /// <summary>
        /// Always returns the destination portal's position, whatever position is passed in. A
        /// destination must have been set through Initialize.
        /// </summary>
        public Vector3 NewPosition(Vector3 currentPosition)
        {
            return _destinationPortal.gameObject.transform.position;
        }
        /// <summary>
        /// Raises each listed sprite by 999 sorting layers so the highlighted portal draws above
        /// neighbouring tiles; DecreaseSortingOrder undoes it by the same amount.
        /// </summary>
        private void IncreaseSortingOrder()
        {
            for (int i = 0; i < _increaseOrderSprites.Count; i++)
            {
                var sprite = _increaseOrderSprites[i];
                sprite.sortingOrder = sprite.sortingOrder + 999;
            }
        }

        private void DecreaseSortingOrder()
        {
            for (int i = 0; i < _increaseOrderSprites.Count; i++)
            {
                var sprite = _increaseOrderSprites[i];
                sprite.sortingOrder = sprite.sortingOrder - 999;
            }
        }

        /// <summary>
        /// Only works in hint play mode. Each call raises the level's shared badge counter. The
        /// first call builds the badge from the Resources prefab beside this portal, with a uniform
        /// scale taken from the portal's y scale. Later calls add the new number to the same badge
        /// manager.
        /// </summary>
        public void SpawnBadge(SwipeDirection currentDirection)
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode != ActiveLevel.LevelPlayMode.Hint)
            {
                return;
            }

            Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr++;
            if (_hintBadge == null)
            {
                _hintBadge = Instantiate(Resources.Load("Prefabs/HintBadge") as GameObject);
                _hintBadge.transform.rotation = transform.rotation;

                _hintBadge.transform.SetParent(transform.parent);
                _hintBadge.transform.position = transform.position;
                _hintBadge.transform.localScale = new Vector3(transform.localScale.y, transform.localScale.y, transform.localScale.z);
                _hintBadgeManager = _hintBadge.GetComponent<HintBadgeManager>();
                _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, transform, false, currentDirection);
                return;
            }

            _hintBadgeManager.AddBadge(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentHintBadgeNr, transform, false, currentDirection);
        }

        /// <summary>
        /// Plays the teleport particle and its children, then stops them after length seconds.
        /// </summary>
        public void TeleportAnimation(float length)
        {
            _teleportParticle.Play(true);
            StartCoroutine(WaitTurnOffParticle(length));
        }

        private IEnumerator WaitTurnOffParticle(float length)
        {
            yield return new WaitForSeconds(length);
            _teleportParticle.Stop(true);
        }

        /// <summary>
        /// Stops a pending fade-out wait, completes any running highlight tween, raises the sorting
        /// order and fades the highlight in over 0.3 s.
        /// </summary>
        public void HighLight(float time)
        {
            if (_disableHighLightWait != null)
            {
                StopCoroutine(_disableHighLightWait);
            }
            _disableHighLightWait = null;

            _imgHighlight.DOKill(true);
            IncreaseSortingOrder();
            _imgHighlight.DOFade(1, 0.3f);
        }
        
        /// <summary>
        /// FadeOutHighLight has already lowered the sorting order when it started a wait. So the
        /// order is lowered here only when no wait is pending, which keeps the +999 and -999 steps
        /// in balance.
        /// </summary>
        public void InstantDisableHighLight()
        {
            if (_disableHighLightWait != null)
            {
                StopCoroutine(_disableHighLightWait);
            }
            else
            {
                DecreaseSortingOrder();
            }

            _disableHighLightWait = null;

            _imgHighlight.DOKill(false);
            _imgHighlight.DOFade(0, 0f);
        }

        /// <summary>
        /// Lowers the sorting order at once but waits 0.5 s before fading the highlight out over
        /// 0.3 s. A second call during the wait does nothing but complete tweens.
        /// </summary>
        public void FadeOutHighLight()
        {
            _imgHighlight.DOKill(true);
            if (_disableHighLightWait == null)
            {
                DecreaseSortingOrder();
                _disableHighLightWait = StartCoroutine(WaitDisableHighlight(.5f));
            }
        }

        private IEnumerator WaitDisableHighlight(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            _imgHighlight.DOFade(0, 0.3f);
            _disableHighLightWait = null;
        }
    }
}
