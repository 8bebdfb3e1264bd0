/*
 * A floor tile that counts down from a number. Each DecreaseNumber call lowers it, plays a sound
 * unless a pop-up is open, and punches the label. At zero the tile becomes deadly, opens its doors
 * and, after half the door animation, grows an enemy whose child spins every frame. OnEnable
 * replays the closed-door state and restarts an unfinished enemy reveal.
 */
using System.Collections;
using DG.Tweening;
using General.Util;
using MazeGame.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.Core
{
    public class NumberMechanic : FloorBaseMechanic
    {
        private int _number;
        private Animator _animator;
        private GameObject _enemyObj;

        private bool _isAnimating;

        private Coroutine _animateEnemyRoutine;
        
        public bool IsDeadly { get; private set; }

        public void Initialize(int number)
        {
            _number = number;
            _animator = GetComponent<Animator>();
            // Start writes _number into the label, so Initialize has to run before Start.
            IsDeadly = false;
        }

        void Start()
        {
            base.Start();
            transform.GetChild(0).GetChild(0).GetComponent<TextMeshPro>().text = _number.ToString();
            _enemyObj = transform.GetChild(2).gameObject;
            
            // A zero-duration tween hides the enemy at once until the reveal scales it up.
            _enemyObj.transform.DOScale(0, 0);
        }

        private void Update()
        {
            if (_isAnimating)
            {
                // Spins six degrees per frame, so the speed follows the frame rate.
                _enemyObj.transform.GetChild(0).GetChild(1).Rotate(0, 0, 6);
            }
        }

        public void DecreaseNumber()
        {
            _number--;

            // Going from 3 to 2 plays the decrease sound, and going from 1 to 0 plays the open
            // sound.
            if (_number != 0)
            {
                if (MenuManager.Instance.GetCurrentPopUp() == null)
                    AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameNumbertileDecrease, 1);
            }
            else
            {
                if (MenuManager.Instance.GetCurrentPopUp() == null)
                    AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameNumbertileOpen, 1);
            }
            
            // The text changes only when the 0.3 s punch ends, so the old number shows during the
            // punch.
            transform.GetChild(0).DOPunchScale(new Vector3(1, 1, 1), 0.3f).OnComplete(() =>
            {
                transform.GetChild(0).GetChild(0).GetComponent<TextMeshPro>().text = _number.ToString();
            });
            
            if (_number == 0)
            {
                IsDeadly = true;
                
                _animator.Play("OpenDoors");

                // With a 1 s OpenDoors clip, the enemy appears at 0.5 s, reaches full size at 1.5
                // s, and the doors then close.
                _animateEnemyRoutine = StartCoroutine(AnimateEnemy(_animator.AnimationLength("OpenDoors") / 2));

                transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        private IEnumerator AnimateEnemy(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            
            _enemyObj.transform.DOScale(0, 0);
            _enemyObj.gameObject.SetActive(true);
            
            _isAnimating = true;

            _enemyObj.transform.DOScale(1, _animator.AnimationLength("OpenDoors")).OnComplete(() =>
                {
                    _animator.Play("CloseDoors");
                }
            );

            // Clearing the handle marks the reveal as finished, so OnEnable will not start it
            // again.
            _animateEnemyRoutine = null;
        }
        
        /// <summary>
        /// Does the same reveal right away, with no delay and no reset of the scale to zero.
        /// </summary>
        private void AnimateEnemy()
        {
            _enemyObj.gameObject.SetActive(true);
            
            _isAnimating = true;

            _enemyObj.transform.DOScale(1, _animator.AnimationLength("OpenDoors")).OnComplete(() =>
                {
                    _animator.Play("CloseDoors");
                }
            );
        }

        private void OnEnable()
        {
            if (IsDeadly)
            {
                _animator.Play("CloseDoors");
            }

            // A handle that is still set means disabling the object stopped the coroutine before
            // it finished, so the reveal starts over with the same delay.
            if (_animateEnemyRoutine != null)
            {
                _animateEnemyRoutine = StartCoroutine(AnimateEnemy(_animator.AnimationLength("OpenDoors") / 2));
            }
        }

        private GameObject GetCurrentFloor()
        {
            // Casts one tile length to the right on the floor layer and returns the first collider
            // it hits, or null.
            RaycastHit2D hitX = Physics2D.Raycast(
                new Vector2(transform.position.x, transform.position.y),
                Vector2.right,
                _levelManager.CurrentActiveLevel.Properties.TileSize,
                _floorLayer
            );

            if (hitX.collider != null)
                return hitX.collider.gameObject;
            
            return null;
        }
    }
}
