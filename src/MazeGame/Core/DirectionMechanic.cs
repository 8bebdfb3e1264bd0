/*
 * A rotating floor arrow tile. Each activation turns it a quarter step, clockwise or
 * counter‑clockwise as set by Initialize. It skips any direction where a blockable collider lies
 * within half a tile, animates the turn with a DOTween sequence, and then pushes the player or
 * move box standing on it in the new direction. Initialize has to run before any rotation, because
 * it sets the starting direction, the turn sense and the rest scale the animation returns to.
 * ExecuteMechanic, RotateAround and ToggleTwoPoints only pick a target direction; SetRotation
 * commits it. IsMovePossible fills the _newRotations queue that SetRotation drains into the
 * animation, and the trigger callbacks track the occupant in _objectOnMe.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using General.Extensions;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core
{
    public class DirectionMechanic : FloorPuzzleElementBaseMechanic, ILinkedMechanicInterface
    {
        /// <summary>
        /// Layers whose colliders stop the tile from pointing at them; IsMovePossible probes them.
        /// </summary>
        [SerializeField] private LayerMask _blockableLayer;
        [SerializeField] private SpriteRenderer _imgHighlight;
        /// <summary>
        /// These sprites have their sortingOrder shifted by 999 while the tile is highlighted.
        /// </summary>
        [SerializeField] private List<SpriteRenderer> _increaseOrderSprites;

        /// <summary>
        /// Pending delayed fade‑out started by FadeOutHighLight. It is null when nothing is
        /// waiting, which also keeps the sorting order from being lowered twice.
        /// </summary>
        private Coroutine _disableHighLightWait;
        private Animator _animator;
        private DirectionOrientation _currentDirection;
        private bool _clockWise;
        /// <summary>
        /// Tile scale at rest. The rotation animation grows the tile to 1.3 times this value and
        /// shrinks it back.
        /// </summary>
        private float _startScale;
        private Sequence _mySeq;
        /// <summary>
        /// Rotations of the directions found blocked during one rotation attempt, in the order they
        /// were tried.
        /// </summary>
        private Queue<Vector3> _newRotations;
        /// <summary>
        /// The player or move box currently inside the trigger. It is pushed once the rotation
        /// animation finishes.
        /// </summary>
        private GameObject _objectOnMe;

        /// <summary>
        /// True from the start of a committed rotation until its turn tween ends, which is before
        /// the shrink back. A move box entering during this time is stopped.
        /// </summary>
        public bool IsAnimating { get; private set; }

        /// <summary>
        /// Unit grid vector the tile points along, kept in step with _currentDirection.
        /// </summary>
        public Vector2 MoveTowardsDirection { get; private set; }

        private void Start()
        {
            _animator = GetComponent<Animator>();
            _animator.SetBool("IsRolling", true);
        }

        private void OnEnable()
        {
            // A fresh queue on each enable drops rotations left over from before the object was
            // disabled. OnEnable runs before Start on first activation, so the animator may not be
            // fetched yet, hence the null check.
            _newRotations = new Queue<Vector3>();
            if (_animator!=null)
            _animator.SetBool("IsRolling", true);
        }

        /// <summary>
        /// Initliaze the mechanic
        /// </summary>
        /// <param name="startDirection"> direction of the tile at the start </param>
        /// <param name="clockwise"> should it rotate clockwise or counter clockwise</param>
        public void Initialize(DirectionOrientation startDirection, bool clockwise, string id, float tileSize)
        {
            _currentDirection = startDirection;
            _clockWise = clockwise;
            _startScale = tileSize;
            Id = id;
            // The start rotation is applied instantly, with no blocking check and no animation.
            SetStartRotation(_currentDirection);
        }

        /// <summary>
        /// Rotates the tile depending if it should rotate clockwise or anti clockwise
        /// </summary>
        public void ExecuteMechanic(bool toggleAfterShoot, float time)
        {
            // The rotate sound is skipped while a popup menu is open.
            if (MenuManager.Instance.GetCurrentPopUp() == null)
                AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxGameDirectionTileRotate, 1f);
            DirectionOrientation newDirection = DirectionOrientation.Down;
            // Picks the next quarter turn. Clockwise goes Up→Right→Down→Left→Up; counter‑clockwise
            // goes the reverse way.
            switch (_currentDirection)
            {
                case DirectionOrientation.Up:
                    newDirection = _clockWise ? DirectionOrientation.Right : DirectionOrientation.Left;
                    break;
                case DirectionOrientation.Right:
                    newDirection = _clockWise ? DirectionOrientation.Down : DirectionOrientation.Up;
                    break;
                case DirectionOrientation.Down:
                    newDirection = _clockWise ? DirectionOrientation.Left : DirectionOrientation.Right;
                    break;
                case DirectionOrientation.Left:
                    newDirection = _clockWise ? DirectionOrientation.Up : DirectionOrientation.Down;
                    break;
            }

            SetRotation(newDirection);
        }

        public void GoDefaultState()
        {
            return;
        }
        /// <summary>
        /// Set the rotation at the start, so the tile points in the correct direction
        /// </summary>
        /// <param name="_startDirection"> Direction it should point towards</param>
        private void SetStartRotation(DirectionOrientation _startDirection)
        {
            // Maps each direction to a z angle (Right 0, Up 90, Down −90, Left 180) and its unit
            // move vector, and sets the transform immediately.
            switch (_startDirection)
            {
                case DirectionOrientation.Up:
                    transform.rotation = Quaternion.Euler(0, 0, 90f);
                    MoveTowardsDirection = new Vector2(0,1f);

                    break;
                case DirectionOrientation.Right:
                    transform.rotation = Quaternion.Euler(0, 0, 0f);
                    MoveTowardsDirection = new Vector2(1f, 0);

                    break;
                case DirectionOrientation.Down:
                    transform.rotation = Quaternion.Euler(0, 0, -90f);
                    MoveTowardsDirection = new Vector2(0f, -1f);

                    break;
                case DirectionOrientation.Left:
                    transform.rotation = Quaternion.Euler(0, 0, 180f);
                    MoveTowardsDirection = new Vector2(-1f, 0);

                    break;
            }

            _currentDirection = _startDirection;
        }

        /// <summary>
        /// Change the rotation depending on the direction
        /// </summary>
        /// <param name="_newDirection"> new direction the tile should point towards</param>
        public void SetRotation(DirectionOrientation _newDirection)
        {
            Vector2 newDir = Vector2.zero;
            Vector3 newRotation = Vector3.zero;

            // Uses the same angle and vector mapping as SetStartRotation, but the transform only
            // changes later, through the tween.
            switch (_newDirection)
            {
                case DirectionOrientation.Up:
                    newRotation = new Vector3(0, 0, 90f);
                    MoveTowardsDirection = new Vector2(0, 1f);
                    break;
                case DirectionOrientation.Right:
                    
                    newRotation = new Vector3(0, 0, 0f);
                    MoveTowardsDirection = new Vector2(1f, 0);
                    break;
                case DirectionOrientation.Down:

                    newRotation = new Vector3(0, 0, -90f);
                    MoveTowardsDirection = new Vector2(0f, -1f);
                    break;
                case DirectionOrientation.Left:
                    
                    newRotation = new Vector3(0, 0, 180f);
                    MoveTowardsDirection = new Vector2(-1f, 0);
                    break;
            }

            
            newDir = MoveTowardsDirection;
            // Direction and move vector are committed before the blocking test. If the direction
            // is blocked, RotateAround continues from it rather than from the previous direction.
            _currentDirection = _newDirection;

            // A blocked direction recurses into the next quarter turn; once all four directions
            // have been found blocked the recursion stops and the queued rotations are dropped.
            if (!IsMovePossible(newRotation))
            {
                // Worked example, clockwise from Up: Right is blocked, so its 0° rotation is
                // queued (count 1) and RotateAround tries Down. If Down is free, the animation
                // turns through 0° and then to −90°. If Right, Down, Left and Up are all blocked,
                // the fourth failure sees count 4 and clears the queue, leaving the tile facing Up
                // with no animation.
                if (_newRotations.Count < 4)
                    RotateAround();
                else
                    _newRotations.Clear();
                return;
            }

            // The previous sequence is jumped to its end first, so the new one starts from a
            // settled rotation and scale.
            _mySeq.Complete();
            _mySeq = DOTween.Sequence();
            IsAnimating = true;
            // The sequence grows the tile to 1.3× in 0.2 s, turns through any queued blocked
            // angle, turns to the target in 0.2 s, then shrinks back in 0.1 s.
            _mySeq.Append(transform.DOScale(_startScale * 1.3f, 0.2f));

            // Only a single skipped direction is added as an intermediate stop. With two or more
            // queued, none of them is added and the tile tweens directly to the target.
            if (_newRotations.Count < 2)
            {
                for (int i = 0; i < _newRotations.Count; i++)
                {
                    // Dequeue shrinks Count while the loop runs, so at most one entry is taken
                    // here.
                    _mySeq.Append(transform.DOLocalRotate(_newRotations.Dequeue(), 0.2f).SetEase(Ease.Linear));
                }
            }

            _mySeq.Append(transform.DOLocalRotate(newRotation, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
            {
                IsAnimating = false;
            }));
            _mySeq.Append(transform.DOScale(_startScale, 0.1f));
            // newDir is captured now, so the push uses this rotation's direction even if a later
            // rotation changes MoveTowardsDirection. A player is checked before a move box.
            _mySeq.OnComplete(() =>
            {
                if (_objectOnMe != null)
                    if (_objectOnMe.GetComponent<PlayerMechanic>() != null)
                    {
                        _objectOnMe.GetComponent<PlayerMechanic>().MovePlayerInDirection(newDir);
                    }
                    else if (_objectOnMe.GetComponent<MoveBoxMechanic>() != null)
                    {
                        _objectOnMe.GetComponent<MoveBoxMechanic>().MoveDirection(newDir, false);
                    }

                // The occupant is pushed only once; a new trigger entry is needed to set it again.
                _objectOnMe = null;
            });
            
            _newRotations.Clear();
        }

        /// <summary>
        /// Checks if the direction you have the tile if possible
        /// </summary>
        /// <param name="newRotation"> Direction you want the tile to be rotated</param>
        private bool IsMovePossible(Vector3 newRotation)
        {
            // Casts from the tile centre, half a tile along the candidate direction, on the
            // blockable layers. Any hit counts as blocked, and that angle is queued for the
            // animation.
            if (Physics2D.Raycast(transform.position, MoveTowardsDirection, levelManager.CurrentActiveLevel.Properties.TileSize / 2f, _blockableLayer).collider != null)
            {
                _newRotations.Enqueue(newRotation);
            return false;
            }
            return true;
        }
        /// <summary>
        /// Changes the rotation from up to down or from left to right 
        /// </summary>
        public void ToggleTwoPoints()
        {
            // Flips the tile by 180° through SetRotation. If the opposite side is blocked, the
            // tile keeps turning from there in its _clockWise sense.
            switch (_currentDirection)
            {
                case DirectionOrientation.Up:
                    SetRotation(DirectionOrientation.Down);
                    break;
                case DirectionOrientation.Right:
                    SetRotation(DirectionOrientation.Left);
                    break;
                case DirectionOrientation.Down:
                    SetRotation(DirectionOrientation.Up);
                    break;
                case DirectionOrientation.Left:
                    SetRotation(DirectionOrientation.Right);
                    break;
            }
        }

        /// <summary>
        /// Rotates the tile either clockwise or counter clockwise depending on the '_clockwise' bool
        /// </summary>
        public void RotateAround()
        {
            DirectionOrientation newDirection = DirectionOrientation.Down;
            // Follows the same quarter‑turn rule as ExecuteMechanic, without the sound.
            // SetRotation calls this to skip blocked directions.
            switch (_currentDirection)
            {
                case DirectionOrientation.Up:
                    newDirection = _clockWise ? DirectionOrientation.Right : DirectionOrientation.Left;
                    break;
                case DirectionOrientation.Right:
                    newDirection = _clockWise ? DirectionOrientation.Down : DirectionOrientation.Up;
                    break;
                case DirectionOrientation.Down:
                    newDirection = _clockWise ? DirectionOrientation.Left : DirectionOrientation.Right;
                    break;
                case DirectionOrientation.Left:
                    newDirection = _clockWise ? DirectionOrientation.Up : DirectionOrientation.Down;
                    break;
            }

            SetRotation(newDirection);
        }
        
        
        private void OnTriggerEnter2D(Collider2D collision)
        {
            // A player on the tile is barred from moving on its own until it leaves; the exit
            // handler lifts the bar.
            if (collision.gameObject.tag == Tags.Player.ToString())
            {
                _objectOnMe = collision.gameObject;
                collision.gameObject.GetComponent<PlayerMechanic>().MoveIsNotAllowed = true;
                return;
            }

            if (collision.gameObject.tag == Tags.MoveBox.ToString())
            {
                _objectOnMe = collision.gameObject;
                // A move box that arrives mid‑turn is told to stop and is given the tile's
                // position.
                if (IsAnimating)
                {
                    _objectOnMe.GetComponent<MoveBoxMechanic>().StopMoving(transform.position);
                }

                return;
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.tag == Tags.Player.ToString())
            {
                _objectOnMe = null;
                collision.gameObject.GetComponent<PlayerMechanic>().MoveIsNotAllowed = false;
                return;
            }

            if (collision.gameObject.tag == Tags.MoveBox.ToString())
            {
                _objectOnMe = null;

                return;
            }
        }

        private void IncreaseSortingOrder()
        {
            for (int i = 0; i < _increaseOrderSprites.Count; i++)
            {
                // Each call shifts the order by 999, so raising and lowering calls have to pair up
                // for the sprites to return to their original order.
                _increaseOrderSprites[i].sortingOrder += 999;
            }
        }
        
        private void DecreaseSortingOrder()
        {
            for (int i = 0; i < _increaseOrderSprites.Count; i++)
            {
                _increaseOrderSprites[i].sortingOrder -= 999;
            }
        }

        public void HighLight(float time)
        {
            // Cancels any pending delayed fade‑out so it cannot hide the new highlight.
            // DOKill(true) completes a running fade before the 0.3 s fade‑in.
            if (_disableHighLightWait != null)
            {
                StopCoroutine(_disableHighLightWait);
            }
            _disableHighLightWait = null;
            _imgHighlight.DOKill(true);
            IncreaseSortingOrder();
            _imgHighlight.DOFade(1, 0.3f);
        }
        
        public void InstantDisableHighLight()
        {
            if (_disableHighLightWait != null)
            {
                StopCoroutine(_disableHighLightWait);
            }
            _disableHighLightWait = null;
            // Lowers the sorting order unconditionally and hides the highlight at once with a
            // zero‑duration fade.
            DecreaseSortingOrder();
            _imgHighlight.DOKill();
            _imgHighlight.DOFade(0, 0);
        }

        public void SetTimer(float time)
        {
            return;
        }

        public void FadeOutHighLight()
        {
            _imgHighlight.DOKill(true);
            // The sorting order drops immediately, but the highlight stays visible for 0.5 s
            // before fading over 0.3 s. While that wait is pending, repeated calls do nothing.
            if (_disableHighLightWait == null)
            {
                DecreaseSortingOrder();
                _disableHighLightWait = StartCoroutine(WaitDisableHighlight(0.5f));
            }
        }
        private IEnumerator WaitDisableHighlight(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            _imgHighlight.DOFade(0, 0.3f);
            // Clearing the handle lets the next FadeOutHighLight lower the order again.
            _disableHighLightWait = null;
        }
    }
}
