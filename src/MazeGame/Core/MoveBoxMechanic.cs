/*
 * A pushable box on a tile grid. MoveWithPlayer casts rays along the push direction to find the
 * tile under the box and the tile ahead, claims them, and tweens box and player together with
 * DOTween. On ice the push continues, or the box slides on alone through MoveDirection. Trigger
 * callbacks react to doors, direction floors, spikes, other boxes and pressure plates as the box
 * enters them. After a push ends, an arrow can appear that undoes the push when tapped. Explosive
 * boxes count down in Update and then hit or push whatever lies one tile away in the four
 * directions. The player's flags IsMoving, MoveIsNotAllowed and LastMoveWasPushMoveBox, and
 * MovedFromPlayer, are shared state that the exit paths of each move reset together.
 */
using System.Collections;
using DG.Tweening;
using General;
using General.Util;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions = General.Extensions;

namespace MazeGame.Core
{
    /// <summary>
    /// Expects a SpriteRenderer and BoxCollider2D on this object and a SpriteRenderer on the arrow
    /// object. An explosive box also needs at least five children: four blast waves at indices 0 to
    /// 3, then the explosion pivot at index 4.
    /// </summary>
    public class MoveBoxMechanic : MonoBehaviour
    {
        #region Serialized fields
        [SerializeField] private LayerMask _blockableLayer;
        [SerializeField] private LayerMask _floorLayer;
        /// <summary>
        /// GetCurrentAndNextFloor and GetNextFloor refuse a move when a one-tile ray hits more than
        /// one collider on these layers, so a single hit is allowed.
        /// </summary>
        [SerializeField] private LayerMask _multiBlockableLayersheck;
        [SerializeField] private LayerMask _directionLayer;
        [SerializeField] private LayerMask _playerLayer;
        [SerializeField] private LayerMask _movingBoxLayer;
        /// <summary>
        /// Layers that ExplodeBox checks one tile away in each direction, and that it probes again
        /// at a joint's position.
        /// </summary>
        [SerializeField] private LayerMask _layerToHit;
        [SerializeField] private LayerMask _pressurePlateLayer;
        /// <summary>
        /// Arrow shown while undo is available. Its sprite's half-width also sets the click radius
        /// around the box.
        /// </summary>
        [SerializeField] private GameObject _arrowBox;
        /// <summary>
        /// Spawned by ExplodeBox as a sibling of the box and destroyed one second later.
        /// </summary>
        [SerializeField] private GameObject _explodeBoxParticle;

        #endregion

        #region Public vars

        public Vector2 CurrentNewBoxPosition { get; set; }
        /// <summary>
        /// True while a push started by the player is in progress. Many handlers check it to decide
        /// whether the player must be released when the box stops or changes course.
        /// </summary>
        public bool MovedFromPlayer { get; set; }
        /// <summary>
        /// Set only by Initialize, for the Explosive box type.
        /// </summary>
        public bool ExplodingBox { get; private set; }
        /// <summary>
        /// While true, Update counts _timeToExplode down. ExplodeBox can also set it on a
        /// neighbouring box, since a private setter is still reachable from another instance of
        /// this class.
        /// </summary>
        public bool ExplodingSequence { get; private set; }
        /// <summary>
        /// Direction of the last push or slide. It aims the rays in GetAndSetCurrentTilePosition
        /// and IsPlayerBehindMe, and it drives the trigger handlers.
        /// </summary>
        public Vector2 CurrentDirection { get; private set; }
        public bool IsOnPressurePlate { get; set; }
        /// <summary>
        /// Last floor tile this box claimed on entering it. A failed claim snaps the box back to
        /// this tile.
        /// </summary>
        public Transform CurrentTile { get; private set; }

        #endregion

        #region Events

        public delegate void OnClickUndoButton();

        /// <summary>
        /// Raised when the arrow is tapped. Start subscribes GoToPreviousPosition to it.
        /// </summary>
        public event OnClickUndoButton OnUndo;

        #endregion
        
        #region Private vars

        public const float MAX_DISTANCE_CLICK = .5f;
        
        private Extensions.BoxType _boxType;
        private ActiveLevel _currentActiveLevel;
        /// <summary>
        /// Uniform scale recorded at Start. Pressure plates shrink the box from this value and
        /// leaving a plate restores it.
        /// </summary>
        private float _startScale;
        private GameObject[] _blastWaves;
        /// <summary>
        /// Seconds left before an explosive box blows up. Spike and projectile hits set it to 0 so
        /// the explosion runs on the next frame. A box chained by a neighbour's explosion keeps its
        /// remaining value (0.1 if untouched), which delays each link in a chain.
        /// </summary>
        private float _timeToExplode = .1f;
        /// <summary>
        /// Edge length of one tile, set by Initialize. Every ray length and the tap tolerance are
        /// derived from it, so Initialize must run before any move.
        /// </summary>
        private float _tileSize;
        /// <summary>
        /// Player and box positions before the first push of a sequence. GoToPreviousPosition
        /// tweens both back to them.
        /// </summary>
        private Vector2 _previousPlayerPosition;
        private Vector2 _previousBoxPosition;
        private bool undoEnabled;
        /// <summary>
        /// Stored in screen pixels and converted to world units only on release.
        /// </summary>
        private Vector2 _startClickPosition;
        /// <summary>
        /// Radius in world units around the box center within which a press can start an undo tap.
        /// </summary>
        private float _maxDistanceClick;
        //Data on player this moveBox interacted with
        private PlayerMechanic _currentPlayer;
        //The current floor the MoveBox  is walking on
        private FloorBaseMechanic _lastFloor;
        /// <summary>
        /// Floor this box most recently claimed. It is cleared before a new claim, but only while
        /// that floor still records this box as its occupant.
        /// </summary>
        private FloorBaseMechanic _newObtainedFloor;

        #endregion

        private void Start()
        {
            // Scale is assumed uniform, so only x is read.
            _startScale = transform.localScale.x;
            _currentActiveLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;
            // Half the arrow sprite's width in world units, e.g. 0.4 for a sprite 0.8 units wide.
            _maxDistanceClick = _arrowBox.gameObject.GetComponent<SpriteRenderer>().bounds.extents.x;
            Manager<LevelManager>.Instance.OnLevelLoaded += LevelLoadingDone;

            // Removing the handler before adding it leaves exactly one GoToPreviousPosition
            // subscription.
            OnUndo -= GoToPreviousPosition;
            OnUndo += GoToPreviousPosition;
        }

        private void Update()
        {
            // Countdown for explosive boxes. Spike and projectile hits set the timer to 0, so
            // ExplodeBox runs on the next frame.
            if (ExplodingSequence)
            {
                _timeToExplode -= Time.deltaTime;
                if (_timeToExplode <= 0)
                {
                    ExplodeBox();
                    // Pushes the timer far out so ExplodeBox is not called again on later frames
                    // while the destroyed object is still pending removal.
                    _timeToExplode = 9999;
                }
            }

            if (undoEnabled)
            {
                // The press must land within _maxDistanceClick of the box center, measured in
                // world units, to record a start point.
                if (Input.GetMouseButtonDown(0) && Vector2.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition),transform.position) <= _maxDistanceClick)
                {
                    _startClickPosition = Input.mousePosition;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // A release within half a tile (in world units) of the press is a tap and
                    // triggers undo. A larger movement is treated as a drag and ignored.
                    if (Vector3.Distance(Camera.main.ScreenToWorldPoint(_startClickPosition), Camera.main.ScreenToWorldPoint(Input.mousePosition)) <= _tileSize/2)
                    {
                        CallEventUndo();
                    }
                    // Cleared after every release, whether or not undo fired.
                    _startClickPosition = Vector2.zero;
                }
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes from the level manager and kills tweens targeting this transform, so
            // neither keeps acting on a destroyed box.
            Manager<LevelManager>.Instance.OnLevelLoaded  -= LevelLoadingDone;
            transform.DOKill();
        }

        private void CallEventUndo()
        {
            OnUndo?.Invoke();
        }

        private void LevelLoadingDone()
        {
            // Re-enables the collider once a level has loaded. GoToPreviousPosition also turns the
            // collider off and back on.
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// Must be called before any movement, since it sets the tile size used by every ray. For
        /// explosive boxes the four blast-wave children are stored in an order that matches
        /// ExplodeBox's directions: child 0 up, 1 right, 2 down, 3 left.
        /// </summary>
        public void Initialize(Extensions.BoxType type, float tileSize)
        {
            _tileSize = tileSize;
            ExplodingSequence = false;
            _boxType = type;

            if (_boxType == Extensions.BoxType.Explosive)
            {
                ExplodingBox = true;

                _blastWaves = new[]
                {
                    transform.GetChild(0).gameObject,
                    transform.GetChild(1).gameObject,
                    transform.GetChild(2).gameObject,
                    transform.GetChild(3).gameObject
                };
            }
        }

        public void RotateMovebox(Vector3 rotationToAdd, float timeToMove)
        {
            // Passing true completes any running tweens first, jumping them to their end values
            // and firing their callbacks, before the rotation is added on the local axis.
            transform.DOKill(true);
            transform.DORotate(rotationToAdd, timeToMove, RotateMode.LocalAxisAdd);
        }

        //Returns both floors (current floor below player, next floor below moveBox)
        private FloorBaseMechanic[] GetCurrentAndNextFloor(Vector2 direction)
        {
            // RaycastAll returns hits sorted by distance. With exactly two floors, hit[0] is the
            // tile under the box, where the player will step, and hit[1] is the tile ahead. Any
            // other count returns null.
            var hit = Physics2D.RaycastAll(transform.position,direction, _tileSize, _floorLayer);
            FloorBaseMechanic[] floors = new FloorBaseMechanic[2];

            if (hit.Length == 2)
            {
                if (Physics2D.RaycastAll(transform.position, direction, _tileSize, _multiBlockableLayersheck)
                    .Length > 1)
                    return null;
                
                for (int i = 0; i < hit.Length; i++)
                {
                    floors[i] = hit[i].collider.GetComponent<FloorBaseMechanic>();
                    DirectionMechanic directionFloor = floors[i].GetDirectionFloorOnMe();
                    
                    // A direction floor pointing against the push blocks it. For example, pushing
                    // right is refused when either tile's MoveTowardsDirection is left.
                    if(directionFloor != null && directionFloor.MoveTowardsDirection == -direction)
                        return null;
                }

                return floors;
            }
            
            return null;
        }
        
        private FloorBaseMechanic GetNextFloor(Vector2 direction)
        {
            // Same checks as GetCurrentAndNextFloor, except that only the tile ahead is tested for
            // an opposing direction floor.
            var hit = Physics2D.RaycastAll(transform.position,direction, _tileSize, _floorLayer);
            
            if (hit.Length == 2)
            {
                if (Physics2D.RaycastAll(transform.position, direction, _tileSize, _multiBlockableLayersheck)
                    .Length > 1)
                    return null;

                DirectionMechanic directionFloor = hit[1].collider.GetComponent<FloorBaseMechanic>().GetDirectionFloorOnMe();
                
                if(directionFloor != null && directionFloor.MoveTowardsDirection == -direction)
                    return null;
                
                return hit[1].collider.GetComponent<FloorBaseMechanic>();
            }
            
            return null;
        }

        /// <summary>
        /// Both tweens use the player's MovementSpeed as their duration, so box and player move in
        /// step. All follow-up logic hangs on the player's tween.
        /// </summary>
        private void TweenPlayerAndMoveboxTowardsNextTile(FloorBaseMechanic newPlayerFloor, FloorBaseMechanic newBoxFloor)
        {
            transform.DOMove(newBoxFloor.transform.position, _currentPlayer.MovementSpeed).SetEase(Ease.Linear).OnComplete(() =>
            {
            });
            _currentPlayer.transform.DOMove(newPlayerFloor.transform.position, _currentPlayer.MovementSpeed).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (this == null)
                {
                    // The box was destroyed during the push, so only the player is released below.
                }
                else if (newBoxFloor.IsFloorType == Extensions.FloorType.Ice && newPlayerFloor.IsFloorType == Extensions.FloorType.Ice)
                {
                    // A direction floor under the box ends the chain here, and the player is
                    // released below.
                    if (newBoxFloor.GetDirectionFloorOnMe() == null)
                    {
                        MoveWithPlayer(CurrentDirection, _currentPlayer);
                        return;
                    }
                }
                else if (newBoxFloor.IsFloorType == Extensions.FloorType.Ice && newPlayerFloor.IsFloorType != Extensions.FloorType.Ice)
                {
                    // Only the box is on ice: it slides on alone. MovedFromPlayer is still true,
                    // so MoveDirection releases the player first.
                    MoveDirection(CurrentDirection, true);
                }
                else
                {
                    SetUndoButton();
                }
                // Shared release of the player, reached by every branch except the continuing ice
                // push.
                _currentPlayer.StopMoving();
                _currentPlayer.LastMoveWasPushMoveBox = false;
                _currentPlayer.MoveIsNotAllowed = false;
                _currentPlayer.IsMoving = false;
                MovedFromPlayer = false;
                // Blocks player input for 0.15 seconds after the push.
                _currentPlayer.StopMoveInteractionForTime(.15f);
                
            }).OnKill(() =>
            {
            });
        }

        /// <summary>
        /// A slide without the player. On ice it repeats tile by tile in CurrentDirection until no
        /// floor can be obtained.
        /// </summary>
        private void TweenMoveboxTowardsNextTile(FloorBaseMechanic newBoxFloor)
        {
            transform.DOMove(newBoxFloor.transform.position, Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MovementSpeed).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (newBoxFloor.IsFloorType == Extensions.FloorType.Ice)
                {
                    MoveDirection(CurrentDirection,false);
                }
            });
        }

        /// <summary>
        /// Entry point for a push. Only the first call of a sequence records undo positions, so
        /// chained ice pushes (firstInteraction false) keep the position from before the whole push
        /// as the undo target.
        /// </summary>
        public void MoveWithPlayer(Vector2 direction, PlayerMechanic player, bool firstInteraction = false)
        {
            if (firstInteraction)
            {
                _previousPlayerPosition = player.gameObject.transform.position;
                _previousBoxPosition = transform.position;
            }

            _currentPlayer = player;
            CurrentDirection = direction;
            
            FloorBaseMechanic[] floors = GetCurrentAndNextFloor(direction);
            
            if (floors != null)
            {
                //If we cannot obtain the floor
                if (!floors[1].ObtainFloor(gameObject))
                {
                    // A chained push that cannot continue has already moved the box, so undo is
                    // offered. A failed first push only hides the arrow.
                    if (!firstInteraction)
                        SetUndoButton();
                    else
                        ResetUndoButton();

                    // Releases the player exactly as a finished push does, because no tween will
                    // run to do it.
                    _currentPlayer.StopMoving();
                    _currentPlayer.LastMoveWasPushMoveBox = false;
                    _currentPlayer.MoveIsNotAllowed = false;
                    MovedFromPlayer = false;
                    _currentPlayer.IsMoving = false;
                    return;
                }
                
                Debug.Log("move with player");
                //Reset last floor we walked on
                if (_newObtainedFloor != null && _newObtainedFloor.FloorTaken == gameObject)
                    _newObtainedFloor.ClearObtainedFloor();
                
                _newObtainedFloor = floors[1];
                
                // The arrow stays hidden while the box is in motion.
                ResetUndoButton();
                _currentPlayer.IsMoving = true;
                _currentPlayer.MoveIsNotAllowed = true;
                _currentPlayer.LastMoveWasPushMoveBox = true;
                MovedFromPlayer = true;
                // The tile under the box becomes the player's tile. It is cleared first so the
                // player can claim it.
                floors[0].ClearObtainedFloor();
                floors[0].ObtainFloor(_currentPlayer.gameObject);
                TweenPlayerAndMoveboxTowardsNextTile(floors[0], floors[1]);
            }
            else
            {
                // Blocked push: the box stays put and the player plays a short bump animation
                // instead.
                if (!firstInteraction)
                    SetUndoButton();
                else
                    ResetUndoButton();

                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameDoorBlock);
                // The player's tile is refreshed and captured before the bump, so the return tween
                // targets the right tile.
                player.GetAndSetCurrentTile();
                var currentTilePlayer = player.CurrentTile;
                // Moves the player a quarter tile toward the box in 0.1 seconds, e.g. 0.25 units
                // for a tile size of 1, then back to the tile center.
                player.transform.DOBlendableMoveBy(direction * _tileSize / 4, 0.1f).OnComplete(() =>
                {
                    player.transform.DOMove(currentTilePlayer.transform.position, 0.1f).OnComplete(() =>
                    {
                        _currentPlayer.StopMoving();
                        MovedFromPlayer = false;
                        _currentPlayer.StopMoveInteractionForTime(.15f);
                        _currentPlayer.LastMoveWasPushMoveBox = false;
                        var directionFloorMechanic = currentTilePlayer.GetDirectionFloorOnMe();

                        // The player stays locked when standing on a direction floor that points
                        // the same way as the failed push.
                        if (directionFloorMechanic == null ||
                            directionFloorMechanic.MoveTowardsDirection != direction)
                            _currentPlayer.MoveIsNotAllowed = false;
                        
                        _currentPlayer.IsMoving = false;
                    });
                });
            }
        }
        
        /// <summary>
        /// Moves the box one tile on its own. Callers use it for ice slides, direction floors,
        /// projectiles and blasts. fromPlayer only decides whether a blocked move shows the arrow.
        /// </summary>
        public void MoveDirection(Vector2 newDir, bool fromPlayer)
        {
            // If a player push was still in progress, the player is released before the box
            // continues alone.
            if (MovedFromPlayer)
            {
                _currentPlayer.StopMoving();
                _currentPlayer.LastMoveWasPushMoveBox = false;
                _currentPlayer.MoveIsNotAllowed = false;
                _currentPlayer.IsMoving = false;
                MovedFromPlayer = false;
                _currentPlayer.StopMoveInteractionForTime(.15f);
            }
            
            CurrentDirection = newDir;

            MovedFromPlayer = false;
            
            FloorBaseMechanic floor = GetNextFloor(newDir);
            
            if (floor != null)
            {
                // If the tile exists but cannot be obtained, the box simply stays where it is and
                // no arrow is shown.
                if (floor.ObtainFloor(gameObject))
                {
                    //Reset last floor we walked on
                    if (_newObtainedFloor != null && _newObtainedFloor.FloorTaken == gameObject)
                        _newObtainedFloor.ClearObtainedFloor();
                    
                    _newObtainedFloor = floor;
                    TweenMoveboxTowardsNextTile(floor);
                }
            }
            else if(fromPlayer)
                SetUndoButton();
        }

        /// <summary>
        /// Takes the box out of CurrentMovingObjects and tweens it onto the plate. On arrival it
        /// activates the plate and shrinks to 90 percent, e.g. scale 1 becomes 0.9.
        /// </summary>
        private void MoveBoxTowardsPressurePlate(Vector2 newPosition, float time, GameObject pressurePlate)
        {
            IsOnPressurePlate = true;
            gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.Blockable.ToString());
            transform.localScale = new Vector3(_startScale, _startScale,_startScale);
            _currentActiveLevel.CurrentMovingObjects.Remove(gameObject);
            transform.DOMove(newPosition, time).SetEase(Ease.Linear).OnComplete(() =>
            {
                pressurePlate.GetComponent<PressurePlateMechanic>().UsePlate(gameObject);

                // Releases the player if this move came from a push.
                if (MovedFromPlayer)
                {
                    MovedFromPlayer = false;
                    _currentPlayer.LastMoveWasPushMoveBox = false;
                    _currentPlayer.MoveIsNotAllowed = false;
                    _currentPlayer.IsMoving = false;
                }
                
                gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.Blockable.ToString());
                transform.DOScale(transform.localScale.x / 100 * 90, .1f).SetEase(Ease.OutCubic);
            });
        }
        
        /// <summary>
        /// Called when the box leaves a plate's trigger. It clears the flag and tweens back to the
        /// start scale.
        /// </summary>
        private void MoveOutPressurePlate()
        {
            IsOnPressurePlate = false;
            transform.DOScale(_startScale, .1f).SetEase(Ease.OutCubic);
        }
        
        /// <summary>
        /// Shows the arrow only if the hint is off, the player's earlier tile is not a breakable
        /// floor, and the player is directly behind the box. Otherwise the arrow is hidden.
        /// </summary>
        private void SetUndoButton()
        {
            Debug.Log(_currentActiveLevel.IsHintActive);
            if (_currentActiveLevel.IsHintActive)
                return;
            
            RaycastHit2D hit;
            // A ray with a zero direction acts as a point probe of colliders at the player's
            // previous position.
            hit = Physics2D.Raycast(_previousPlayerPosition, Vector2.zero, _tileSize/2,_floorLayer);
            // The comparison is by exact type, so only FloorBreakableMechanic itself matches, not
            // a subclass.
            if (hit.collider != null && hit.collider.gameObject.GetComponent<FloorBaseMechanic>().GetType() == typeof(FloorBreakableMechanic))
            {
                ResetUndoButton();
                return;
            }
            
            if (!IsPlayerBehindMe())
            {
                ResetUndoButton();
                return;
            }

            // Arrow rotation follows the push direction: right gives 90 degrees, down 0, left 270.
            // Anything else, including up or a diagonal from inexact positions, gives 180.
            var direction = (_previousBoxPosition - _previousPlayerPosition).normalized;

            if (direction == Vector2.right)
            {
                _arrowBox.transform.rotation = Quaternion.Euler(0, 0, 90);
            } else if (direction == Vector2.down)
            {
                _arrowBox.transform.rotation = Quaternion.Euler(0, 0, 0);
            } else if (direction == Vector2.left)
            {
                _arrowBox.transform.rotation = Quaternion.Euler(0, 0, 270);
            }
            else
            {
                _arrowBox.transform.rotation = Quaternion.Euler(0, 0, 180);
            }
            
            _arrowBox.SetActive(true);
            undoEnabled = true;

            // Polls toward the player's side, opposite the push.
            StartCoroutine(CheckPlayerStillNextToMe(-direction));
        }

        private void ResetUndoButton()
        {
            undoEnabled = false;
            
            _arrowBox.SetActive(false);
        }

        /// <summary>
        /// Every 0.2 seconds it casts one tile toward the player. While the player is there it
        /// starts a fresh copy of itself; once the player is gone it hides the arrow and turns undo
        /// off.
        /// </summary>
        private IEnumerator CheckPlayerStillNextToMe(Vector2 direction)
        {
            yield return new WaitForSeconds(0.2f);
            if (Physics2D.Raycast(transform.position, direction, _tileSize, _playerLayer).collider != null)
            {
                StartCoroutine(CheckPlayerStillNextToMe(direction));
            }
            else
            {
                ResetUndoButton();
            }
        }
        
        /// <summary>
        /// Tweens both the player and the box back to the positions saved on the first push, over
        /// 0.15 seconds. Colliders stay off during the tween so no triggers fire on the way. It
        /// relies on _currentPlayer having been set by an earlier push.
        /// </summary>
        public void GoToPreviousPosition()
        {
            _currentPlayer.MoveIsNotAllowed = true;
            _currentPlayer.GetComponent<CircleCollider2D>().enabled = false;
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            _currentPlayer.transform.DOKill();
            _currentPlayer.transform.DOMove(_previousPlayerPosition, .15f).SetEase(Ease.Linear);
            transform.DOMove(_previousBoxPosition, .15f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // If the restored spot is a pressure plate, the box is put back on it, which
                // reapplies the plate's effect and the smaller scale.
                var pressurePlate = GetPressurePlate();
                if (pressurePlate != null)
                {
                    MoveBoxTowardsPressurePlate(pressurePlate.transform.position, .1f, pressurePlate.gameObject);
                }
                gameObject.GetComponent<BoxCollider2D>().enabled = true;
                _currentPlayer.GetComponent<CircleCollider2D>().enabled = true;
                _currentPlayer.MoveIsNotAllowed = false;
                _currentPlayer.StopMoving();
            });

            _arrowBox.SetActive(false);
            undoEnabled = false;
        }

        /// <summary>
        /// Point probe at the box center on the pressure plate layer. It returns the plate's
        /// component, or null when nothing is there.
        /// </summary>
        public PressurePlateMechanic GetPressurePlate()
        {
            RaycastHit2D hit;
            hit = Physics2D.Raycast(transform.position, Vector2.zero, _tileSize / 4, _pressurePlateLayer);
            
            if (hit.collider != null)
            {
                return hit.collider.GetComponent<PressurePlateMechanic>();
            }

            return null;
        }
        
        /// <summary>
        /// Stops all motion and settles the box: restores scale, leaves CurrentMovingObjects, kills
        /// tweens, snaps to a floor and resets the layer to Blockable.
        /// </summary>
        public void StopMoving()
        {
            transform.localScale = new Vector3(_startScale, _startScale,_startScale);
            if (_currentActiveLevel != null && _currentActiveLevel.CurrentMovingObjects != null && _currentActiveLevel.CurrentMovingObjects.Contains(gameObject))
            {
                _currentActiveLevel.CurrentMovingObjects.Remove(gameObject);
            }
            transform.DOKill();
            GetAndSetCurrentTilePosition();
            gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.Blockable.ToString());
        }
        /// <summary>
        /// Same as StopMoving, but places the box at the given position before snapping and keeps
        /// the current scale.
        /// </summary>
        public void StopMoving(Vector2 position)
        {
            if (_currentActiveLevel != null && _currentActiveLevel.CurrentMovingObjects != null && _currentActiveLevel.CurrentMovingObjects.Contains(gameObject))
            {
                _currentActiveLevel.CurrentMovingObjects.Remove(gameObject);
            }
            transform.DOKill();
            transform.position = position;
            GetAndSetCurrentTilePosition();
            gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.Blockable.ToString());
        }

        /// <summary>
        /// Places the box on the tile one step from the player along direction. The ray starts from
        /// the player's position, aligned to the box's row for horizontal directions or its column
        /// otherwise.
        /// </summary>
        public void StopMovingInFrontOfPlayer(Transform player, Vector3 direction)
        {
            transform.DOKill();
            Vector3 position = player.position;
            RaycastHit2D[] hits;
            if (direction == Vector3.left || direction == Vector3.right)
            {
                position.y = transform.position.y;
                hits = Physics2D.RaycastAll(position, direction, _tileSize, _floorLayer);
            }
            else
            {
                position.x = transform.position.x;
                hits = Physics2D.RaycastAll(position, direction, _tileSize, _floorLayer);
            }

            // The second hit is the tile ahead of the player. With fewer than two hits the box
            // stays where it is, though the layer is still reset.
            if (hits.Length > 1 && hits[1].collider != null)
            {
                transform.position = hits[1].transform.position;
                CurrentTile = hits[1].transform;
            }
            gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.Blockable.ToString());
        }
        
        public void TweenToTargetPosition(Vector3 newPosition, Vector2 directionOnComplete)
        {
            transform.DOKill();
            // Duration scales with distance in tiles. For example, 1.5 units at tile size 1 with
            // MovementSpeed 0.2 gives 0.3 seconds.
            float time = Vector2.Distance(transform.position, newPosition) / _tileSize *
                         Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MovementSpeed;
            
            transform.DOMove(newPosition, time).SetEase(Ease.Linear).OnComplete(() =>
            {
                StopMoving(newPosition);
                
                // A zero direction means stop at the target. Any other value continues one move
                // that way.
                if (directionOnComplete != Vector2.zero)
                {
                    MoveDirection(directionOnComplete,false);
                }
            });
        }
        
        /// <summary>
        /// Snaps to the center of the first floor a half-tile ray along CurrentDirection meets. For
        /// example, moving right from x 2.4 with tile size 1, the ray covers 2.4 to 2.9. If nothing
        /// is hit, the position is left unchanged and a warning is logged.
        /// </summary>
        private void GetAndSetCurrentTilePosition()
        {
            RaycastHit2D hit;
            hit = Physics2D.Raycast(transform.position, CurrentDirection, _tileSize / 2, _floorLayer);
            if (hit.collider != null)
            {
                transform.position = hit.collider.gameObject.transform.position;
                return;
            }
            Debug.LogWarning("MoveBox couldn't find a suitable tile to stand on!");
        }

        private bool IsPlayerBehindMe()
        {
            RaycastHit2D hit;
            // True when a player collider lies within one tile opposite CurrentDirection, meaning
            // the player is on the side the box was pushed from.
            hit = Physics2D.Raycast(transform.position, -CurrentDirection, _tileSize, _playerLayer);
            if (hit.collider != null)
            {
                return true;
            }
            return false;
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            // Triggers are ignored once the level is finished or over.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.LevelIsFinished ||
                Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver)
                return;

            // Tags that do not parse to a known value fall back to None, which no case handles.
            Extensions.Tags tag = Utility.ParseEnum(collision.tag, Extensions.Tags.None);

            if (tag == Extensions.Tags.PressurePlateBox)
            {
                MoveOutPressurePlate();
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Entering any floor claims it. A failed claim snaps the box back to CurrentTile and
            // skips the tag handling below.
            if (collision.gameObject.GetComponent<FloorBaseMechanic>() != null)
            {
                if (!collision.gameObject.GetComponent<FloorBaseMechanic>().ObtainFloor(gameObject))
                {
                    StopMoving(CurrentTile.position);
                    return;
                }

                CurrentTile = collision.gameObject.transform;
            }
            
            Extensions.Tags tag = Utility.ParseEnum(collision.tag, Extensions.Tags.None);

            switch (tag)
            {
                case Extensions.Tags.Door:
                    Debug.Log("collide with door!");
                    // A door blocks movement across its orientation: vertical moves stop at
                    // horizontal doors, horizontal moves at vertical doors. The box returns to the
                    // last claimed tile.
                    if (CurrentDirection == Vector2.up || CurrentDirection == Vector2.down)
                    {
                        if (collision.gameObject.GetComponent<DoorNormalMechanic>().IsHorizontal)
                        {
                            transform.position = CurrentTile.position;
                            StopMoving();
                        }
                    }
                    else
                    {
                        if (!collision.gameObject.GetComponent<DoorNormalMechanic>().IsHorizontal)
                        {
                            transform.position = CurrentTile.position;
                            StopMoving();
                        }
                    }

                    // The player is released whenever it stands behind the box, whether or not the
                    // door stopped it.
                    if (IsPlayerBehindMe())
                    {
                        MovedFromPlayer = false;
                        _currentPlayer.LastMoveWasPushMoveBox = false;
                        _currentPlayer.MoveIsNotAllowed = false;
                        _currentPlayer.IsMoving = false;
                        _currentPlayer.StopMoving();
                    }
                    break;

                case Extensions.Tags.DirectionFloor:
                    // The box is put on the moving layer while a direction floor carries it.
                    gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.MovingMoveBox.ToString());
                    // An arrow pointing back against a push reverses both: the player is sent back
                    // one way and the box follows in the opposite direction.
                    if (collision.gameObject.GetComponent<DirectionMechanic>().MoveTowardsDirection ==
                        -CurrentDirection && IsPlayerBehindMe())
                    {
                        StopMoving();
                        _currentPlayer.StopMoving();
                        _currentPlayer.MovePlayerInDirection(-CurrentDirection);
                        MoveDirection(-CurrentDirection,false);
                    }
                    else if (MovedFromPlayer)
                    {
                        // An arrow still animating is skipped. Otherwise the box tweens onto the
                        // arrow tile and continues in the arrow's direction.
                        if (!collision.GetComponent<DirectionMechanic>().IsAnimating)
                        {
                            _currentPlayer.StopMoveInteractionForTime(.15f);
                            TweenToTargetPosition(collision.gameObject.transform.position,
                                collision.gameObject.GetComponent<DirectionMechanic>().MoveTowardsDirection);
                        }

                        // A player on ice keeps following. It tweens to the tile just before the
                        // arrow tile, the second floor hit back along the push.
                        if (_currentPlayer.CurrentTile.GetType() == typeof(FloorIceMechanic))
                        {
                            var steppables = Physics2D.RaycastAll(collision.gameObject.transform.position,
                                -CurrentDirection, _tileSize, _floorLayer);
                            if (steppables[1].collider != null)
                                _currentPlayer.TweenToTargetPosition(
                                    steppables[1].collider.gameObject.transform.position, false, CurrentDirection,
                                    false);
                        }
                    }
                    else
                    {
                        // A box sliding without the player is redirected the same way.
                        if (!collision.GetComponent<DirectionMechanic>().IsAnimating)
                            TweenToTargetPosition(collision.gameObject.transform.position,
                                collision.gameObject.GetComponent<DirectionMechanic>().MoveTowardsDirection);
                    }

                    break;

                case Extensions.Tags.SpikeFloor:
                    
                    // A normal box is destroyed, with a sound only when no popup is open. An
                    // explosive box blows up on the next frame and also removes the spike object.
                    if (!ExplodingBox)
                    {
                        if(Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameMoveBoxDestroy);
                    
                        Destroy(gameObject);
                    }
                    else
                    {
                        _timeToExplode = 0;
                        ExplodingSequence = true;
                        Destroy(collision.gameObject);
                    }
                    
                    break;

                case Extensions.Tags.MoveBox: //A Movebox is colliding with another movebox
                    // Collisions involving an exploding box are left to the explosion.
                    if(collision.GetComponent<MoveBoxMechanic>().ExplodingSequence)
                        break;
                    
                    if(ExplodingSequence)
                        break;
                    
                    // Positions in CurrentMovingObjects decide which box handles the contact;
                    // IndexOf gives -1 for a box not in the list. With this box at 0 and the other
                    // at 2, this side stops both boxes, while the other box's own trigger sees 0 >
                    // 2 as false and does nothing.
                    int collisionBoxIndex = _currentActiveLevel.CurrentMovingObjects.IndexOf(collision.gameObject);
                    int currentBoxIndex = _currentActiveLevel.CurrentMovingObjects.IndexOf(gameObject);
                    
                    if (MovedFromPlayer) //The player_moved this MoveBox
                    {
                        // Head-on contact stops the pushed box too. In every case the other box
                        // stops.
                        if (CurrentDirection == -collision.gameObject.GetComponent<MoveBoxMechanic>().CurrentDirection)
                        {
                            StopMoving();
                            GetAndSetCurrentTilePosition();
                        }
                        
                        collision.gameObject.GetComponent<MoveBoxMechanic>().GetAndSetCurrentTilePosition();
                        collision.gameObject.GetComponent<MoveBoxMechanic>().StopMoving();
                        
                    }
                    else if (collisionBoxIndex > currentBoxIndex && !collision.gameObject.GetComponent<MoveBoxMechanic>().MovedFromPlayer) //The player moved the other MoveBox
                    {
                        StopMoving();
                        GetAndSetCurrentTilePosition();
                        collision.gameObject.GetComponent<MoveBoxMechanic>().GetAndSetCurrentTilePosition();
                        collision.gameObject.GetComponent<MoveBoxMechanic>().StopMoving();
                    }
                    break;

                case Extensions.Tags.PressurePlateBox:
                    // Handled only when moving straight at the plate. For example, box at (2.2, 0)
                    // and plate at (3, 0) normalize to (1, 0), which matches a rightward
                    // CurrentDirection. Any offset on the other axis breaks the match.
                    Vector2 dir = collision.gameObject.transform.position - transform.position;
                    Vector2 normalDir = dir.normalized;
                    if (CurrentDirection != normalDir)
                        break;
                    float timeToMove = Vector2.Distance(transform.position, collision.gameObject.transform.position)/_tileSize * Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MovementSpeed;
                    MoveBoxTowardsPressurePlate(collision.gameObject.transform.position, timeToMove ,collision.gameObject);

                    if (IsPlayerBehindMe())
                    {
                        // The player pushing the box is tweened to the tile one step back from the
                        // plate, the second floor hit along -dir.
                        Vector3 dest = Physics2D.RaycastAll(collision.gameObject.transform.position, -dir, _tileSize,
                            _floorLayer)[1].transform.position;
                        _currentPlayer.TweenToTargetPosition(dest, false, Vector2.zero,false);
                        _currentPlayer.MoveIsNotAllowed = false;
                    }

                    break;
            }
        }

        public void MoveByProjectile(Vector2 direction, Vector2 fromPosition)
        {
            // A normal box hit mid-tween releases a pushing player and is lined up with the
            // projectile's path before moving on. Horizontal hits copy the projectile's y,
            // vertical hits its x.
            if (!ExplodingBox)
            {
                if (DOTween.IsTweening(transform))
                {
                    if (MovedFromPlayer)
                    {
                        _currentPlayer.MoveIsNotAllowed = false;
                        _currentPlayer.transform.DOKill();
                        _currentPlayer.GetAndSetCurrentTile();
                        _currentPlayer.StopMoving();
                    }

                    if (direction == Vector2.right || direction == Vector2.left)
                        transform.position = new Vector3(transform.position.x, fromPosition.y,transform.position.z);
                    else
                        transform.position = new Vector3(fromPosition.x, transform.position.y,transform.position.z);

                    StopMoving();
                    transform.DOKill();

                }

                MoveDirection(direction,false);
            }
            else
            {
                // An explosive box hit by a projectile snaps to a tile and explodes on the next
                // frame, unless it is already counting down.
                if(ExplodingSequence)
                    return;
                GetAndSetCurrentTilePosition();
                _timeToExplode = 0;
                ExplodingSequence = true;
            }
        }

        public GameObject PlaceForPlayer(GameObject player)
        {
            // Finds the floor for the player beside the box. An exactly vertical offset starts the
            // ray at the player's x on the box's row; any other offset starts it at the box's x on
            // the player's row. The ray runs two tiles toward the player and returns its second
            // floor hit, or the first if only one is found.
            var direction = Vector3.Normalize(player.transform.position - transform.position);
            Vector2 initialStartPlayer;

            if ((Vector2) direction == Vector2.up || (Vector2) direction == Vector2.down)
                initialStartPlayer = new Vector2(player.transform.position.x, transform.position.y);
            else
                initialStartPlayer = new Vector2(transform.position.x, player.transform.position.y);

            var floors = Physics2D.RaycastAll(initialStartPlayer, direction, _tileSize * 2, _floorLayer);

            if (floors.Length > 1)
                return floors[1].collider.gameObject;

            return floors[0].collider.gameObject;
        }

        public void MoveBlastWaves(int index,Vector2 direction)
        {
            // Shows the wave for this direction, fading it out while it moves about 0.67 of a tile
            // outward over 0.1 seconds, then destroys it.
            _blastWaves[index].SetActive(true);
            _blastWaves[index].GetComponent<SpriteRenderer>().DOFade(0, .1f);
            _blastWaves[index].transform.DOBlendableMoveBy(direction*_tileSize/1.5f,.1f).OnComplete(() =>
            {
                Destroy(_blastWaves[index]);
            });
        }

        public void ExplodeBox()
        {
            // The particle takes the box's parent, position and scale, and is removed after one
            // second.
            GameObject obj = Instantiate(_explodeBoxParticle);
            obj.transform.SetParent(transform.parent);
            obj.transform.position = transform.position;
            obj.transform.localScale = transform.localScale;
            Destroy(obj,1);
            // The box stops being visible and stops colliding at once, while its destruction waits
            // for the pivot animation.
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            GameObject explodePivot = transform.GetChild(4).gameObject;
            explodePivot.transform.localPosition = Vector3.zero;
            // The pivot grows to 2.5 and fades to 0.2 alpha over 0.2 seconds. The box is destroyed
            // 0.2 seconds after that.
            explodePivot.transform.DOScale(2.5f, .2f);
            explodePivot.GetComponent<SpriteRenderer>().DOFade(.2f, .2f).OnComplete(() =>
            {
                Destroy(gameObject, .2f);
            });

            gameObject.layer = LayerMask.NameToLayer(Extensions.Layermasks.MovingMoveBox.ToString());
            
            // Index i here matches the blast-wave children: 0 up, 1 right, 2 down, 3 left.
            Vector2[] rayDirections = new Vector2[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
            for (int i = 0; i < rayDirections.Length; i++)
            {

                // One ray per direction, one tile long, on _layerToHit. Only the first collider
                // met is handled.
                var hit = Physics2D.Raycast(transform.position, rayDirections[i], _tileSize, _layerToHit);

                if (hit.collider != null)
                {
                    Extensions.Tags tag = Utility.ParseEnum(hit.collider.tag, Extensions.Tags.None);
                    switch (tag)
                    {
                        case Extensions.Tags.PickUp:
                            // A pickup leaves that direction untouched and shows no wave.
                            continue;
                        case Extensions.Tags.RotatorWall:
                            MoveBlastWaves(i,rayDirections[i]);
                            Destroy(hit.collider.gameObject);
                            break;

                        case Extensions.Tags.Door:
                            MoveBlastWaves(i,rayDirections[i]);
                            hit.collider.GetComponent<DoorNormalMechanic>().DestroyDoor();
                            break;

                        case Extensions.Tags.TurretWall:
                            MoveBlastWaves(i,rayDirections[i]);
                            Destroy(hit.collider.gameObject);
                            break;

                        case Extensions.Tags.WallSwitch:
                            MoveBlastWaves(i,rayDirections[i]);
                            Destroy(hit.collider.gameObject);
                            break;

                        case Extensions.Tags.ButtonWall:
                            MoveBlastWaves(i,rayDirections[i]);
                            Destroy(hit.collider.gameObject);
                            break;

                        case Extensions.Tags.Enemy:
                            MoveBlastWaves(i,rayDirections[i]);
                            hit.collider.GetComponent<EnemyMechanic>().DestroyEnemy();
                            break;

                        case Extensions.Tags.Player:
                            // The player is killed, without a blast wave in that direction.
                            hit.collider.GetComponent<PlayerMechanic>().KillPlayer();
                            break;

                        case Extensions.Tags.MoveBox:
                            // An explosive neighbour not yet triggered joins the chain and blows
                            // up after its own remaining timer. A normal box is stopped and pushed
                            // one move away. An explosive box already counting down is left alone.
                            if (hit.collider.GetComponent<MoveBoxMechanic>().ExplodingBox && !hit.collider.GetComponent<MoveBoxMechanic>().ExplodingSequence)
                            {
                                MoveBlastWaves(i,rayDirections[i]);
                                hit.collider.GetComponent<MoveBoxMechanic>().ExplodingSequence = true;
                            }
                            else if(!hit.collider.GetComponent<MoveBoxMechanic>().ExplodingBox)
                            {
                                hit.collider.GetComponent<MoveBoxMechanic>().StopMoving();
                                hit.collider.GetComponent<MoveBoxMechanic>().MoveDirection(rayDirections[i],false);
                            }

                            break;

                        case Extensions.Tags.Joint:
                            // Point probe at the joint's position. Every rotator wall overlapping
                            // it is destroyed, and no wave is shown.
                            RaycastHit2D[] hits = Physics2D.RaycastAll(hit.collider.transform.position, Vector2.zero,.1f, _layerToHit);
                            foreach (var ourGameObjectHit in hits)
                            {
                                if(ourGameObjectHit.collider.gameObject.CompareTag(Extensions.Tags.RotatorWall.ToString()))
                                    Destroy(ourGameObjectHit.collider.gameObject);
                            }
                            break;
                    }
                }
                else
                {
                    RaycastHit2D boxHit;
                    // With nothing on _layerToHit, a box on the moving-box layer in that direction
                    // is lined up with this box's row or column and pushed outward. An empty
                    // direction just shows its wave.
                    boxHit = Physics2D.Raycast(transform.position, rayDirections[i], _tileSize, _movingBoxLayer);
                    if (boxHit.collider != null)
                    {
                        if (rayDirections[i] == Vector2.up || rayDirections[i] == Vector2.down)
                            boxHit.transform.position = new Vector3(transform.position.x, boxHit.transform.position.y, boxHit.transform.position.z);
                        else
                            boxHit.transform.position = new Vector3(boxHit.transform.position.x, transform.position.y,boxHit.transform.position.z);

                        boxHit.collider.GetComponent<MoveBoxMechanic>().StopMoving();
                        boxHit.collider.GetComponent<MoveBoxMechanic>().MoveDirection(rayDirections[i],false);
                    }
                    else
                    {
                        MoveBlastWaves(i,rayDirections[i]);
                    }
                }
            }
            
            // The sound plays only when no popup is open. The camera shake always runs.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameMoveBoxExplosion);
            
            CameraShake.CameraShakeHit();
        }
    }
}
