/*
 * Drives a player piece across a tile maze in response to swipes. Each swipe is checked against
 * raycast-built lists of blocked directions and turned into a rotation-plus-direction request on
 * PlayerAnimation. MovePlayer and LerpPlayer then move the player one tile per DOTween tween. When
 * a tween completes, ShouldPlayerMoveFurther decides whether to keep sliding, turn a corridor bend
 * or stop, so one swipe can carry the player across several tiles. Trigger callbacks charge moves
 * and energy per floor tile and apply tile effects such as hazards, keys, portals, arrows and the
 * finish, and shared flags like IsMoving, MoveIsNotAllowed and LastMoveWasPushMoveBox coordinate
 * these paths.
 */
using UnityEngine;
using DG.Tweening;
using MazeGame.Managers;
using General.Extensions;
using General.Util;
using MazeGame.Animations;
using System.Collections;
using System.Collections.Generic;
using MazeGame.UI;
using MazeGame.Util.Logging;

namespace MazeGame.Core
{

    /// <summary>
    /// Because the class implements IInteractableInterface, its UseItem can be called like any
    /// other interactable's.
    /// </summary>
    public class PlayerMechanic : MonoBehaviour, IInteractableInterface
    {
        public delegate void PlayerStartedMoving();

        /// <summary>
        /// Raised at the start of both LerpPlayer overloads, before the destination's blocked
        /// directions are computed; TweenToTargetPosition snaps do not raise it.
        /// </summary>
        public event PlayerStartedMoving OnPlayerMoved;

        private const float TIME_INVULNERABLE = 2f;

        /// <summary>
        /// Layer of anything that can stop the player or be bumped; every one-tile raycast for
        /// blocked directions, interactions and wall checks uses it.
        /// </summary>
        [SerializeField]
        private LayerMask _blockableLayer;

        /// <summary>
        /// Layer of floor tiles, used to find the tile under the player, the next tile ahead and
        /// the tile behind.
        /// </summary>
        [SerializeField]
        private LayerMask _floorLayer;

        [SerializeField] private GameObject _drainEffectPrefab;

        /// <summary>
        /// Layer checked at the player's position to find a pressure plate after moves and stops.
        /// </summary>
        [SerializeField] private LayerMask _pressurePlateLayer;

        private LevelManager _levelManager;
        private ActiveLevel _currentActiveLevel;
        private LayoutManager _layoutManager;
        private PlayerAnimation _playerAnimation;
        private UserInputController _userInputController;
        /// <summary>
        /// Destination of the latest LerpPlayer call; the Door trigger compares it with the door's
        /// points to decide whether to stop at the door.
        /// </summary>
        private Vector3 _newEndPosition = Vector3.zero;
        private bool _drainingEnergy = false;
        private DrainTileMechanic _currentDrainTile;

        /// <summary>
        /// Cleared when a portal or direction tile empties the queued directions, and set again on
        /// leaving a direction tile.
        /// </summary>
        public bool IsAllowedToBatch { get; set; }
        /// <summary>
        /// While true, Update does nothing at all, including the invulnerability countdown.
        /// </summary>
        public bool LevelFinished { get; set; }
        /// <summary>
        /// True while a LerpPlayer tween or a box push is in progress; swipes made while it is true
        /// only get through when they reverse the move and the tile behind allows it.
        /// </summary>
        public bool IsMoving { get; set; }

        public bool ButtonUsed { get; set; }

        /// <summary>
        /// Backed by _currentActiveFloorTile; refreshed by GetAndSetCurrentTile after moves and
        /// stops, and used as the ray origin in MovePlayer and GetNextFloor.
        /// </summary>
        public FloorBaseMechanic CurrentTile
        {
            get => _currentActiveFloorTile;
            set => _currentActiveFloorTile = value;
        }

        /// <summary>
        /// While set, Update counts _invulnerableTimer down by frame time and, once it falls below
        /// zero, re-enables the CircleCollider2D and clears the flag; hazard triggers skip their
        /// penalty while it is set.
        /// </summary>
        private bool _isInvulnerable;
        private float _invulnerableTimer;

        public bool MoveIsNotAllowed { get; set; }
        /// <summary>
        /// Seconds of travel per tile; LevelStart sets 0.15, so a two-tile tween at tile size 1
        /// takes 0.3 seconds.
        /// </summary>
        public float MovementSpeed { get; set; }
        public bool GamePaused { get; set; }

        private float _tileSize;

        /// <summary>
        /// The floor tile last charged for in OnTriggerEnter2D; it is null until the first tile is
        /// touched, so that first tile costs nothing. RotatorWall stops snap back to it.
        /// </summary>
        private GameObject _lastHitTileForDecreaseEnergy;

        /// <summary>
        /// Axis of the current or latest requested move, set by MovePlayerInDirection; tile
        /// detection and the slide logic read it.
        /// </summary>
        private Vector2 _currentMoveDirection;
        /// <summary>
        /// Copy of _currentMoveDirection taken when a stop completes; GetFloorTileBehindMe looks
        /// the opposite way from it.
        /// </summary>
        private Vector2 _lastMoveDirection;
        /// <summary>
        /// Last direction passed to MovePlayerInDirection, as a swipe value, which
        /// IsSwipingInOppositeDirection compares against.
        /// </summary>
        private SwipeDirection _previousSwipeDirection;
        private FloorBaseMechanic _currentActiveFloorTile;

        public float DistanceToInitialCorner { get; set; }
        public bool LastMoveWasPushMoveBox { get; set; }

        /// <summary>
        /// Holds -1 from Initialize until the first MovePlayer call records the real time, so the
        /// first-move analytics event fires once per initialization.
        /// </summary>
        public float FirstRealTimeSinceLevelStartMovement {get; set;}

        private List<GameObject> _hintTrails;
        /// <summary>
        /// Queue of pending directions; Update takes the head only while the player is idle, and
        /// door handling puts a retry at the head.
        /// </summary>
        private List<Vector2> _directionsBatch;
        /// <summary>
        /// Directions blocked for swipes, rebuilt by SetInvalidDirections; interactable blockers
        /// such as doors and boxes are left out so a swipe can still reach them.
        /// </summary>
        private List<Vector2> _invalidDirections;
        /// <summary>
        /// Directions blocked by any collider on the blockable layer, with no tag exceptions,
        /// rebuilt by SetInvalidAutoDirections.
        /// </summary>
        private List<Vector2> _invalidAutoDirections;

        /// <summary>
        /// Handles at most one queued direction per frame, and only while the player is idle, moves
        /// are allowed, the level is unfinished and no menu item is selected.
        /// </summary>
        void Update()
        {
            if (!LevelFinished && !Manager<MenuManager>.Instance.ItemIsSelect)
            {
                if (!MoveIsNotAllowed)
                {
                    if (_isInvulnerable)
                    {
                        _invulnerableTimer -= Time.deltaTime;
                        if (_invulnerableTimer < 0)
                        {
                            GetComponent<CircleCollider2D>().enabled = true;
                            _isInvulnerable = false;
                        }
                    }

                    // A head that points into a swipe-blocked direction is dropped without moving;
                    // the auto-direction list is refreshed first, and whatever
                    // ValidateAutoDirection returns, the same head entry is removed.
                    if (!IsMoving && _directionsBatch.Count > 0)
                    {
                        if (!ValidateSwipeDirection(_directionsBatch[0]))
                        {
                            SetInvalidAutoDirections(transform.position);
                            if (ValidateAutoDirection(_lastMoveDirection))
                            {
                                RemoveFirstDirectionFromBatch();
                            }
                            else
                            {
                                RemoveFirstDirectionFromBatch();
                            }

                            return;
                        }

                        Vector2 direction = _directionsBatch[0];
                        RemoveFirstDirectionFromBatch();
                        MovePlayerInDirection(direction);
                    }
                }
            }
        }

        /// <summary>
        /// Needs to run before the first move: the -1 sentinel arms the first-move timing in
        /// MovePlayer, and _tileSize scales every raycast and travel time.
        /// </summary>
        public void Initialize(FloorBaseMechanic currentTile, float tileSize)
        {
            FirstRealTimeSinceLevelStartMovement = -1;
            _tileSize = tileSize;
            CurrentTile = currentTile;
            _userInputController = GetComponent<UserInputController>();
        }

        private void AddDirectionToBatch(SwipeDirection swipeDirection)
        {
            _directionsBatch.Add(ConvertDirectionToVector2(swipeDirection));
        }

        /// <summary>
        /// Maps a swipe to a unit axis vector; NONE or any other value gives Vector2.zero, which
        /// MovePlayerInDirection ignores.
        /// </summary>
        private Vector2 ConvertDirectionToVector2(SwipeDirection swipeDirection)
        {
            if (swipeDirection == SwipeDirection.RIGHT)
            {
                return Vector2.right;
            }
            else if (swipeDirection == SwipeDirection.DOWN)
            {
                return Vector2.down;
            }
            else if (swipeDirection == SwipeDirection.LEFT)
            {
                return Vector2.left;
            }
            else if (swipeDirection == SwipeDirection.UP)
            {
                return Vector2.up;
            }
            else
            {
                return Vector2.zero;
            }
        }

        /// <summary>
        /// Inverse of ConvertDirectionToVector2; only the four unit axes map to a direction, so (2,
        /// 0) or (1, 1) return NONE.
        /// </summary>
        public SwipeDirection ConvertVector2ToDirection(Vector2 direction)
        {
            if (direction == Vector2.right)
            {
                return SwipeDirection.RIGHT;
            }
            else if (direction == Vector2.down)
            {
                return SwipeDirection.DOWN;
            }
            else if (direction == Vector2.left)
            {
                return SwipeDirection.LEFT;
            }
            else if (direction == Vector2.up)
            {
                return SwipeDirection.UP;
            }
            else
            {
                return SwipeDirection.NONE;
            }
        }

        private void RemoveFirstDirectionFromBatch()
        {
            _directionsBatch.RemoveAt(0);
        }

        /// <summary>
        /// Used by InteractWithBlockable after a door opens, so Update tries the same direction
        /// again before anything else.
        /// </summary>
        private void InsertDirectionAsFirstInBatch(Vector2 direction)
        {
            _directionsBatch.Insert(0, direction);
        }

        /// <summary>
        /// True unless the direction appears in the list last built by SetInvalidAutoDirections.
        /// </summary>
        private bool ValidateAutoDirection(Vector2 autoDirection)
        {
            foreach (Vector2 invalidAutoDirection in _invalidAutoDirections)
            {
                if (invalidAutoDirection == autoDirection)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True unless the vector is in the swipe-blocked list; Update uses it for queued
        /// directions.
        /// </summary>
        private bool ValidateSwipeDirection(Vector2 input)
        {
            foreach (Vector2 invalidDirection in _invalidDirections)
            {
                if(invalidDirection == input )
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Same test as the vector overload, reached from a SwipeDirection; NONE never matches a
        /// blocked entry, so it returns true, and ConvertDirectionToVector2 then turns it into
        /// zero.
        /// </summary>
        private bool ValidateSwipeDirection(SwipeDirection swipeDirection)
        {
            foreach (Vector2 invalidDirection in _invalidDirections)
            {
                if (invalidDirection == Vector2.right)
                {
                    if (swipeDirection == SwipeDirection.RIGHT)
                    {
                        return false;
                    }
                }
                else if (invalidDirection == Vector2.down)
                {
                    if (swipeDirection == SwipeDirection.DOWN)
                    {
                        return false;
                    }
                }
                else if (invalidDirection == Vector2.left)
                {
                    if (swipeDirection == SwipeDirection.LEFT)
                    {
                        return false;
                    }
                }
                else if (invalidDirection == Vector2.up)
                {
                    if (swipeDirection == SwipeDirection.UP)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True only for a direct reversal of the last direction given to MovePlayerInDirection,
        /// e.g. DOWN after UP; NONE, a repeat or a right-angle turn give false.
        /// </summary>
        private bool IsSwipingInOppositeDirection(SwipeDirection swipeDirection)
        {
            switch (swipeDirection)
            {
                case SwipeDirection.DOWN:
                    if (_previousSwipeDirection == SwipeDirection.UP)
                    {
                        return true;
                    }
                    break;
                case SwipeDirection.UP:
                    if (_previousSwipeDirection == SwipeDirection.DOWN)
                    {
                        return true;
                    }
                    break;
                case SwipeDirection.LEFT:
                    if (_previousSwipeDirection == SwipeDirection.RIGHT)
                    {
                        return true;
                    }
                    break;
                case SwipeDirection.RIGHT:
                    if (_previousSwipeDirection == SwipeDirection.LEFT)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Reversal is refused on ice and breakable floor, judged by the tile just behind the
        /// player rather than by CurrentTile.
        /// </summary>
        private bool IsSwipingInOppositeDirectionAllowed()
        {
            FloorType floorType = GetFloorTileBehindMe().IsFloorType;

            if (floorType == FloorType.Ice || floorType == FloorType.Breakable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Public entry for swipes from input; every swipe is handled immediately rather than
        /// queued.
        /// </summary>
        public void HandleSwipe(SwipeDirection swipeDirection)
        {
            HandleSwipeNonBatched(swipeDirection);
        }

        private void HandleSwipeNonBatched(SwipeDirection swipeDirection)
        {
            // ButtonUsed is cleared on every swipe, whether or not the swipe moves the player.
            ButtonUsed = false;
            // Idle players always get through; a moving player only gets through with a reversal
            // that the floor behind allows, so a sideways swipe mid-slide is ignored.
            if ((IsMoving && IsSwipingInOppositeDirection(swipeDirection) && IsSwipingInOppositeDirectionAllowed()) || !IsMoving)
            {
                // Blocked directions are rebuilt from the actual position, since the player may be
                // between tiles.
                SetInvalidDirections(transform.position);
                // A reversal snaps the player to CurrentTile through StopMoving before the new
                // move starts. This also happens for an idle player swiping back the way it came,
                // which then uses any pressure plate there again.
                if (IsSwipingInOppositeDirection(swipeDirection))
                {
                    StopMoving();
                }

                if (ValidateSwipeDirection(swipeDirection))
                {
                    MovePlayerInDirection(ConvertDirectionToVector2(swipeDirection));
                }
            }
        }

        public float Distance(Vector2 fromPosition)
        {
            return Vector2.Distance((Vector2)transform.position, fromPosition);
        }

        /// <summary>
        /// Activates each interactable within one tile on the four sides, calling its UseItem with
        /// true; ignored while the player is moving.
        /// </summary>
        public void UseItem(bool fromPlayer)
        {
            if(IsMoving) return;
            Vector2[] useDirections = new Vector2[4]{
                new Vector2(0, 1),
                new Vector2(1, 0),
                new Vector2(0, -1),
                new Vector2(-1, 0)
            };

            float castDistance = _tileSize;

            for (int i = 0; i < useDirections.Length; i++)
            {
                RaycastHit2D hit = Physics2D.Raycast((Vector2)transform.position, useDirections[i], castDistance, this._blockableLayer);
                if (hit.collider != null)
                {
                    if (hit.collider.GetComponent<IInteractableInterface>() != null)
                    {
                        hit.collider.gameObject.GetComponent<IInteractableInterface>().UseItem(true);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a move by asking PlayerAnimation for a move animation with the facing rotation
        /// around z (-90 right, 90 left, 0 up, 180 down) and a flag that is true for horizontal
        /// moves. Any vector other than the four unit axes, such as the zero from
        /// GetNewAutoDirection, does nothing, and nothing happens once the level is over.
        /// </summary>
        public void MovePlayerInDirection(Vector2 direction)
        {
            if (_currentActiveLevel.GameOver)
            {
                return;
            }

            if (direction == Vector2.right)
            {
                _currentMoveDirection = Vector2.right;
                _playerAnimation.NewMoveAnimation(new Vector3(0, 0, -90), Vector2.right, true);

                _previousSwipeDirection = SwipeDirection.RIGHT;
            }
            else if (direction == Vector2.left)
            {
                _currentMoveDirection = Vector2.left;
                _playerAnimation.NewMoveAnimation(new Vector3(0, 0, 90), new Vector2(-1, 0), true);
                _previousSwipeDirection = SwipeDirection.LEFT;
            }
            else if (direction == Vector2.up)
            {
                _currentMoveDirection = Vector2.up;
                _playerAnimation.NewMoveAnimation(new Vector3(0, 0, 0),
                    new Vector2(0, 1), false);
                _previousSwipeDirection = SwipeDirection.UP;
            }
            else if (direction == Vector2.down)
            {
                _currentMoveDirection = Vector2.down;
                _playerAnimation.NewMoveAnimation(new Vector3(0, 0, 180),
                    new Vector2(0, -1), false);
                _previousSwipeDirection = SwipeDirection.DOWN;
            }
        }

        /// <summary>
        /// Snaps the player onto a point such as a key or arrow tile; any running tween is killed
        /// first, so its OnKill callback runs before this tween starts.
        /// </summary>
        public void TweenToTargetPosition(Vector3 _newPosition, bool MoveAfterTween, Vector2 newDirection, bool moveAfterWait = false)
        {
            transform.DOKill();

            // Same distance-in-tiles timing as LerpPlayer but measured from the current position:
            // half a tile at speed 0.15 takes 0.075 seconds.
            float travelTime = Vector2.Distance(transform.position, _newPosition) / _tileSize * MovementSpeed;

            transform.DOMove(_newPosition, travelTime)
                .SetEase(Ease.Linear)
                .OnComplete
                   (() =>
                   {
                       // The stop runs before any follow-on move, so CurrentTile, the blocked
                       // directions and _lastMoveDirection describe the snapped point when
                       // MovePlayerInDirection is called.
                       StopMoving(_newPosition);
                       if (MoveAfterTween)
                       {
                           MovePlayerInDirection(newDirection);
                       }
                       else
                       {
                           // Without a follow-on move, control is handed back by clearing the push
                           // flag, the move lock and IsMoving.
                           LastMoveWasPushMoveBox = false;
                           MoveIsNotAllowed = false;
                           IsMoving = false;
                       }
                   }
                   );
        }

        /// <summary>
        /// Ends a move at a given point and brings shared state in line with it: CurrentTile, both
        /// blocked-direction lists, IsMoving, the pressure plate under the player and
        /// _lastMoveDirection.
        /// </summary>
        public void StopMoving(Vector3 _newPosition)
        {
            // Checked before DOKill because killing a LerpPlayer tween runs its OnKill, which
            // clears LastMoveWasPushMoveBox; reading the flag afterwards would skip the
            // MoveIsNotAllowed reset after a box push.
            if (LastMoveWasPushMoveBox)
            {
                LastMoveWasPushMoveBox = false;
                MoveIsNotAllowed = false;
            }

            transform.DOKill();

            transform.position = _newPosition;

            // Tile detection runs after the snap so the floor raycast starts from the final point.
            GetAndSetCurrentTile();

            SetInvalidDirections(transform.position);

            SetInvalidAutoDirections(transform.position);

            IsMoving = false;

            PressurePlateMechanic pressurePlateMechanic = GetPressurePlate();

            if (pressurePlateMechanic != null)
            {
                pressurePlateMechanic.UseItem(this.gameObject);
            }

            // Recorded last so GetFloorTileBehindMe and Update see the direction of the move that
            // just ended.
            _lastMoveDirection = _currentMoveDirection;
        }

        /// <summary>
        /// Variant that stops on whatever tile GetAndSetCurrentTile finds and snaps to its center;
        /// unlike the other overload it leaves LastMoveWasPushMoveBox and MoveIsNotAllowed alone.
        /// The Tutorial trigger uses it as a tween completion callback.
        /// </summary>
        public void StopMoving()
        {
            transform.DOKill();

            // Here the tile is found from the unsnapped position first and then serves as the snap
            // target.
            GetAndSetCurrentTile();

            transform.position = CurrentTile.transform.position;

            SetInvalidDirections(transform.position);

            SetInvalidAutoDirections(transform.position);

            IsMoving = false;

            PressurePlateMechanic pressurePlateMechanic = GetPressurePlate();

            if (pressurePlateMechanic != null)
            {
                pressurePlateMechanic.UseItem(this.gameObject);
            }

            _lastMoveDirection = _currentMoveDirection;
        }

        /// <summary>
        /// Casts half a tile opposite _lastMoveDirection on the floor layer and takes the last hit
        /// in the returned array; with no hit, CurrentTile is returned instead.
        /// </summary>
        private FloorBaseMechanic GetFloorTileBehindMe()
        {
            Vector2 reversedMoveDirection = -_lastMoveDirection;

            RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, reversedMoveDirection,
                _tileSize / 2f, _floorLayer);

            if (hits.Length > 0)
            {
                return hits[hits.Length - 1].collider.GetComponent<FloorBaseMechanic>();
            }

            return CurrentTile;
        }

        /// <summary>
        /// Any deadly hit goes through Penalty with 100, which empties the battery and ends the
        /// level.
        /// </summary>
        public void KillPlayer()
        {
            Penalty(100f, "Deadly hit");
        }
        /// <summary>
        /// Rebuilds the swipe-blocked list for a given point with one-tile raycasts in the order
        /// up, right, down, left. A new list is allocated on each call rather than the old one
        /// being cleared.
        /// </summary>
        public void SetInvalidDirections(Vector3 _CheckPosition)
        {
            Vector2[] checkDirections = new Vector2[4]{
            Vector2.up,
            Vector2.right,
            Vector2.down,
            Vector2.left
        };

            _invalidDirections = new List<Vector2>();

            for (int i = 0; i < checkDirections.Length; i++)
            {
                RaycastHit2D hit = Physics2D.Raycast(_CheckPosition, checkDirections[i], _tileSize, _blockableLayer);

                if (hit.collider != null)
                {
                    // Colliders tagged MoveBox, RotatorWall, Door, ButtonWall, PacmanDoor or
                    // WallSwitch do not block swipes, so a swipe toward them still reaches
                    // MovePlayer, where InteractWithBlockable handles the door, switch, button and
                    // box cases.
                    if (hit.collider.tag != Tags.MoveBox.ToString() && hit.collider.tag !=
                    Tags.RotatorWall.ToString() && hit.collider.tag != Tags.Door.ToString()
                    && hit.collider.tag != Tags.ButtonWall.ToString() && hit.collider.tag != Tags.RotatorWall.ToString()
                    && hit.collider.tag != Tags.PacmanDoor.ToString() && hit.collider.tag != Tags.WallSwitch.ToString())
                    {
                        _invalidDirections.Add(checkDirections[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same one-tile scan, but any collider on the blockable layer counts, so for the same
        /// point this list holds every entry of the swipe list plus the interactables.
        /// </summary>
        public void SetInvalidAutoDirections(Vector3 _CheckPosition)
        {
            Vector2[] checkDirections = new Vector2[4]{
            Vector2.up,
            Vector2.right,
            Vector2.down,
            Vector2.left
        };

            _invalidAutoDirections = new List<Vector2>();

            for (int i = 0; i < checkDirections.Length; i++)
            {
                RaycastHit2D hit = Physics2D.Raycast(_CheckPosition, checkDirections[i], _tileSize, _blockableLayer);

                if (hit.collider != null)
                {
                    _invalidAutoDirections.Add(checkDirections[i]);
                }
            }
        }

        /// <summary>
        /// Returns the first open side in the order up, right, down, left, skipping
        /// directionToSkip, or Vector2.zero when every other side is blocked. E.g. moving up into a
        /// corner with walls above and to the left, skipping down yields right.
        /// </summary>
        public Vector2 GetNewAutoDirection(Vector2 directionToSkip)
        {
            Vector2 direction = Vector2.zero;

            Vector2[] checkDirections = new Vector2[4]{
            Vector2.up,
            Vector2.right,
            Vector2.down,
            Vector2.left
        };

            for (int i = 0; i < checkDirections.Length; i++)
            {
                if (directionToSkip != checkDirections[i])
                {
                    RaycastHit2D hit = Physics2D.Raycast(transform.position, checkDirections[i], _tileSize, _blockableLayer);

                    if (hit.collider == null)
                    {
                        return checkDirections[i];
                    }
                }
            }

            return direction;
        }

        /// <summary>
        /// Same scan from the current position with a shorter exception list: RotatorWall is not
        /// excepted, so a rotator wall counts as blocked here while the overload taking a position
        /// lets it through. ShouldPlayerMoveFurther uses this variant.
        /// </summary>
        public void SetInvalidDirections()
        {
            Vector2[] checkDirections = new Vector2[4]{
            Vector2.up,
            Vector2.right,
            Vector2.down,
            Vector2.left
        };

            _invalidDirections = new List<Vector2>();

            for (int i = 0; i < checkDirections.Length; i++)
            {
                RaycastHit2D hit = Physics2D.Raycast(transform.position, checkDirections[i], _tileSize, _blockableLayer);

                if (hit.collider != null)
                {
                    if (hit.collider.tag != Tags.MoveBox.ToString() && hit.collider.tag != Tags.Door.ToString() && hit.collider.tag != Tags.ButtonWall.ToString() && hit.collider.tag != Tags.PacmanDoor.ToString() && hit.collider.tag != Tags.WallSwitch.ToString())
                    {
                        _invalidDirections.Add(checkDirections[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Performs one step of a move, with x and y forming the step vector, e.g. (1, 0) for
        /// right. A blocking collider turns the step into an interaction; otherwise the player
        /// tweens onto the next floor tile if it can be claimed.
        /// </summary>
        public void MovePlayer(int x, int y, bool horizontal)
        {
            // Check if it is first invoked move, used to calculate Levelload time before first player move
            if(FirstRealTimeSinceLevelStartMovement == -1)
            {
                FirstRealTimeSinceLevelStartMovement = Time.realtimeSinceStartup;
                
                // Elapsed whole seconds between level start and first move: a start at 12.3 s and
                // a first move at 17.6 s gives 5.3, logged as "5".
                int elapsedTime = Mathf.RoundToInt(FirstRealTimeSinceLevelStartMovement - Manager<LevelManager>.Instance.CurrentActiveLevel.LevelStartedAt);

                string elapsedSecondsString = elapsedTime.ToString();

                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.SecondsBeforePlayerMovesInLevel, "SecondsBeforeFirstMoveInLevel", elapsedSecondsString, -9999);

                Debug.Log("Seconds before first move: " + elapsedSecondsString);
            }

            var direction = new Vector2(x, y);

            // The ray starts at CurrentTile's center rather than at the player, so the one-tile
            // reach is measured from the grid cell.
            RaycastHit2D wallCheck = Physics2D.Raycast(new Vector2(CurrentTile.transform.position.x,
                CurrentTile.transform.position.y), new Vector2(x, y), _tileSize, _blockableLayer);

            // Check if blocked by a solid block
            if (wallCheck.collider != null)
            {
                InteractWithBlockable(wallCheck.collider.gameObject, direction);
            }
            else
            {
                FloorBaseMechanic floor = GetNextFloor(direction);
                if (floor != null)
                {
                    if (floor.ObtainFloor(this.gameObject))
                    {

                        LerpPlayer(floor.transform.position);
                    }
                    else
                    {
                        // A tile held by something else still accepts the move when FloorTaken is
                        // tagged Enemy, so the player walks into the enemy and its trigger applies
                        // the hit.
                        if (floor.FloorTaken.CompareTag(Tags.Enemy.ToString()))
                        {
                            LerpPlayer(floor.transform.position);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the neighbouring tile in the given direction, or null. Exactly two hits are
        /// expected: the tile the ray starts inside, then the neighbour. At a maze edge there is
        /// only one hit, so the result is null.
        /// </summary>
        private FloorBaseMechanic GetNextFloor(Vector2 currentDirection)
        {
            // Cast from currentTile WorldPosition to Direction
            RaycastHit2D[] floorCheck = Physics2D.RaycastAll(CurrentTile.transform.position,
                currentDirection, _tileSize, _floorLayer);

            // If there are 2 collider hits, check second one
            if (floorCheck.Length == 2)
            {
                return floorCheck[1].collider.GetComponent<FloorBaseMechanic>();
            }

            return null;
        }

        /// <summary>
        /// Moves the player to a floor position with a relative DOTween move. Blocked directions
        /// are computed for the destination up front, so swipes made during the tween are judged
        /// against where the player will land.
        /// </summary>
        public void LerpPlayer(Vector3 _newPosition)
        {
            if (OnPlayerMoved != null)
            {
                OnPlayerMoved();
            }

            SetInvalidDirections(_newPosition);
            SetInvalidAutoDirections(_newPosition);

            IsMoving = true;

            // Travel time follows the distance in tiles, so a distance of 1.9 with _tileSize 1
            // takes 1.9 times MovementSpeed.
            var travelTime = Vector3.Distance(CurrentTile.transform.position, _newPosition) / _tileSize * MovementSpeed;

            // The offset is taken from the player's actual position while the duration uses
            // CurrentTile's center, so a player slightly off-center still lands exactly on
            // _newPosition.
            var direction = (_newPosition - transform.position);

            // On completion the tile is detected and ShouldPlayerMoveFurther decides whether to
            // chain another step. OnKill runs when StopMoving, TweenToTargetPosition or the finish
            // trigger kills the tween, and with DOTween's default auto-kill also right after
            // OnComplete.
            transform.DOBlendableMoveBy(direction, travelTime)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    GetAndSetCurrentTile();
                    IsMoving = false;
                    ShouldPlayerMoveFurther();
                })
                .OnKill(() =>
                {
                    LastMoveWasPushMoveBox = false;

                    if (_currentActiveLevel.GameOver)
                    {
                        return;
                    }

                    // After game over the tile is not re-detected, leaving CurrentTile as it was.
                    GetAndSetCurrentTile();
                }
            );

            // Stored after the tween starts so the Door trigger can compare this destination with
            // the door's points.
            _newEndPosition = _newPosition;
        }

        /// <summary>
        /// Same as the other overload, except that the duration comes from timeToMove alone, in
        /// seconds.
        /// </summary>
        public void LerpPlayer(Vector3 _newPosition, float timeToMove, float moveTileAmount)
        {
            if (OnPlayerMoved != null)
            {
                OnPlayerMoved();
            }

            SetInvalidDirections(_newPosition);
            SetInvalidAutoDirections(_newPosition);

            IsMoving = true;

            var direction = (_newPosition - transform.position);

            transform.DOBlendableMoveBy(direction, timeToMove)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    GetAndSetCurrentTile();
                    IsMoving = false;
                    ShouldPlayerMoveFurther();
                })
                .OnKill(() =>
                {
                    LastMoveWasPushMoveBox = false;

                    if (_currentActiveLevel.GameOver)
                    {
                        return;
                    }

                    GetAndSetCurrentTile();
                }
            );

            _newEndPosition = _newPosition;
        }

        /// <summary>
        /// A Vector2.zero direction makes this cast test only colliders at the player's position on
        /// the pressure plate layer; the plate found is returned, or null.
        /// </summary>
        public PressurePlateMechanic GetPressurePlate()
        {
            RaycastHit2D pressurePlateCheck = Physics2D.Raycast(transform.position, Vector2.zero,
                _tileSize / 4, _pressurePlateLayer);

            if (pressurePlateCheck.collider != null)
            {
                return pressurePlateCheck.collider.GetComponent<PressurePlateMechanic>();
            }

            return null;
        }

        /// <summary>
        /// Runs after each completed LerpPlayer tween and decides the next automatic step;
        /// returning without a move leaves the player idle on the current tile.
        /// </summary>
        public void ShouldPlayerMoveFurther()
        {
            // A step that pushed a box ends the chain once, consuming the flag.
            if (LastMoveWasPushMoveBox)
            {
                LastMoveWasPushMoveBox = false;
                return;
            }

            if (Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver || this.MoveIsNotAllowed)
            {
                return;
            }

            this.SetInvalidDirections();
            this.SetInvalidAutoDirections(transform.position);

            // With two or more sides blocked the player may be at a bend, so the first open side
            // other than straight back is chosen. The turn is taken when nothing lies directly
            // behind, or when three sides are blocked. E.g. moving up with walls above and left
            // gives {up, left}, GetNewAutoDirection(down) gives right, and the player turns right.
            // At a dead end the result is zero and the call does nothing.
            if (_invalidDirections.Count >= 2)
            {
                var direction = GetNewAutoDirection(-_currentMoveDirection);

                RaycastHit2D wallCheck = Physics2D.Raycast(transform.position, -_currentMoveDirection, _tileSize, _blockableLayer);

                if (wallCheck.collider == null || _invalidDirections.Count == 3)
                {
                    MovePlayerInDirection(direction);
                    return;
                }
            }


            // Only go further if going up or down without any walls on the left and right side
            if (_currentMoveDirection == Vector2.up || _currentMoveDirection == Vector2.down)
            {
                // Outside a corridor, where one side across the move is open, the player stops
                // unless the current tile's exact type is FloorIceMechanic, which keeps the slide
                // going.
                if (!_invalidDirections.Contains(Vector2.right) || !_invalidDirections.Contains(Vector2.left))
                {
                    if (this.CurrentTile.GetType() != typeof(FloorIceMechanic))
                    {
                        return;
                    }
                }
            }
            // Only go further if going left or right without any walls on the up and down side
            else if (_currentMoveDirection == Vector2.right || _currentMoveDirection == Vector2.left)
            {
                if (!_invalidDirections.Contains(Vector2.up) || !_invalidDirections.Contains(Vector2.down))
                {
                    if (this.CurrentTile.GetType() != typeof(FloorIceMechanic))
                    {
                        return;
                    }
                }
            }

            // Even in a corridor or on ice, anything on the blockable layer straight ahead ends
            // the slide, including interactables that the swipe list ignores.
            RaycastHit2D wallCheck1 = Physics2D.Raycast(transform.position, _currentMoveDirection, _tileSize, _blockableLayer);

            if (wallCheck1.collider != null)
            {
                return;
            }

            MovePlayerInDirection(_currentMoveDirection);
        }

        /// <summary>
        /// Fires for every trigger the player touches: floor tiles are charged first, then the
        /// collider's tag picks the effect.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collider)
        {
            //Handle counting energy lost via tiles
            if (collider.gameObject.GetComponent<FloorBaseMechanic>() != null)
            {
                // Finish tiles are free, and nothing is charged outside PLAYING mode.
                if (!collider.gameObject.GetComponent<FloorBaseMechanic>().IsFinishTile &&
                Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentGamePlayMode == ActiveLevel.GamePlayMode.PLAYING)
                {
                    // Moves used rise on every floor entry after the first, even when re-entering
                    // the same tile; energy only drops when the tile differs from the last one
                    // charged. E.g. first tile A costs nothing, entering B costs one move and one
                    // energy, entering B again costs one more move and no energy.
                    if (_lastHitTileForDecreaseEnergy != null)
                    {
                        _levelManager.CurrentActiveLevel.IncreaseMovesUsed(1);
                    }

                    if (collider.gameObject != _lastHitTileForDecreaseEnergy && _lastHitTileForDecreaseEnergy != null)
                    {
                        _lastHitTileForDecreaseEnergy = collider.gameObject;

                        _currentActiveLevel.HudBattery.DecreaseEnergy(1, false, MovementSpeed);
                    }
                    else if (_lastHitTileForDecreaseEnergy == null)
                    {
                        _lastHitTileForDecreaseEnergy = collider.gameObject;
                    }
                }
            }

            // Tags that don't parse fall back to Tags.None, which matches no case.
            Tags tileTag =
                Utility.ParseEnum<Tags>(collider.tag, Tags.None);

            switch (tileTag)
            {
                // The drain, spike, projectile and enemy cases share one pattern: skipped while
                // invulnerable or while a hint is active, with a sound only when no popup is open,
                // then a full penalty that ends the level.
                case Tags.DrainFloor:

                    if (!_isInvulnerable && !_currentActiveLevel.IsHintActive)
                    {
                            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                            {
                                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxDrainTile);
                            }

                            Penalty(100f, "Hit by drainfloor");
                    }

                    break;

                // The key's floor is looked up on first contact if needed; the player is snapped
                // onto it with control returned, then the key is picked up.
                case Tags.Key:
                    KeyNormalMechanic keyNormalMechanic = collider.gameObject.GetComponent<KeyNormalMechanic>();

                    if (keyNormalMechanic.CurrentFloor == null)
                    {
                        keyNormalMechanic.SetCurrentFloor();
                    }

                    TweenToTargetPosition(keyNormalMechanic.CurrentFloor.transform.position, false, Vector2.zero);

                    keyNormalMechanic.PickUp();
                    break;
                case Tags.SpikeFloor:
                    if (!_isInvulnerable && !_currentActiveLevel.IsHintActive)
                    {
                        if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                        {
                                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameHitByTurretOrEnemy);
                        }

                        Penalty(100f, "hit by spikes");
                    }
                    break;
                // A portal clears the queue and disables batching before the teleport animation,
                // so no queued swipe runs from the old position; IsMoving is cleared even when
                // moves are locked.
                case Tags.PortalFloor:
                    IsMoving = false;

                    if (!MoveIsNotAllowed)
                    {
                        _playerAnimation.TeleportPlayer(collider, _currentMoveDirection);
                        IsAllowedToBatch = false;
                        _directionsBatch.Clear();
                    }


                    break;

                // Only acts when no other mechanic occupies the finish tile. The tween is killed
                // without completing, so OnComplete and ShouldPlayerMoveFurther do not run, and
                // moves stay locked afterwards.
                case Tags.Finish:
                    {
                        if (!collider.gameObject.GetComponent<FinishMechanic>().IsThereAMechanicOnMe())
                        {
                            GetComponent<UserInputController>().SetInteractionTypeResult();

                            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                            {
                                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameEndReached);
                            }

                            _currentActiveLevel.LevelIsFinished = true;

                            transform.DOKill(false);

                            collider.gameObject.GetComponent<FinishMechanic>().FinishReached();

                            _playerAnimation.PlayVictoryAnimation(collider.gameObject.transform.position);
                            DisableInteractions();
                        }

                    }
                    break;

                case Tags.TurretProjectile:
                    if (!_isInvulnerable && !_currentActiveLevel.IsHintActive)
                    {
                        if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                        {
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameHitByTurretOrEnemy);
                        }

                        Penalty(100f, "hit by projectile");
                        // The projectile is destroyed only when the hit counted; during
                        // invulnerability or a hint it stays.
                        UnityEngine.GameObject.Destroy(collider.gameObject);
                    }
                    break;
                // An arrow tile takes over movement: queued swipes are dropped, the player is
                // centred on the tile and sent in the tile's direction, and the input controller
                // is told about the new swipe. While the arrow is animating the queue is still
                // cleared but the player is not redirected.
                case Tags.DirectionFloor:
                    IsAllowedToBatch = false;
                    _directionsBatch.Clear();

                    Vector3 directionFloorPosition = collider.gameObject.transform.position;
                    DirectionMechanic directionMechanic = collider.gameObject.GetComponent<DirectionMechanic>();

                    if (directionMechanic.IsAnimating)
                    {
                        break;
                    }

                    Vector2 direction = directionMechanic.MoveTowardsDirection;

                    TweenToTargetPosition(directionFloorPosition, true, direction);

                    _userInputController.StartNewSwipe(direction);
                    break;

                // A deadly number tile always costs the full penalty, with no invulnerability or
                // hint check and no sound; its count drops on exit instead.
                case Tags.NumberFloor:

                    if (collider.GetComponent<NumberMechanic>().IsDeadly)
                    {
                        Penalty(100f, "Hit by numbertile");
                    }

                    break;

                case Tags.Enemy:

                    if (!_isInvulnerable && !_currentActiveLevel.IsHintActive)
                    {
                        if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                        {
                                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameHitByTurretOrEnemy);
                        }

                        Penalty(100f, "hit by enemy");
                    }
                    break;

                // A plain wall trigger stops the player and snaps it onto the tile found from the
                // current position.
                case Tags.NormalWall:
                    IsMoving = false;
                    this.GetAndSetCurrentTile();

                    transform.position = this.CurrentTile.transform.position;
                    break;

                // The stored LerpPlayer destination decides whether the player passes the door:
                // when ClosestToEndPoint returns false, the player stops on the door's floor point
                // at the index nearest to the player.
                case Tags.Door:
                    DoorNormalMechanic door = collider.GetComponent<DoorNormalMechanic>();
                    int index = door.GetClosestPointIndex(transform);

                    if (!door.ClosestToEndPoint(_newEndPosition, index))
                    {
                        StopMoving(door.FloorTransform[index].position);
                    }

                    break;
                // Snaps back to the last tile charged for energy, so it expects at least one floor
                // tile to have been entered before.
                case Tags.RotatorWall:
                    StopMoving(_lastHitTileForDecreaseEnergy.transform.position);
                    break;
                // Stop tiles centre the player and hand control back, ending any slide.
                case Tags.StopTile:
                    TweenToTargetPosition(collider.gameObject.transform.position, false, Vector2.zero);
                    break;
                case Tags.PacmanKey:

                    // The key's collider is disabled first so further overlaps cannot collect it
                    // twice.
                    collider.gameObject.GetComponent<BoxCollider2D>().enabled = false;

                    _levelManager.CurrentActiveLevel.PickupPacmanKey(1);

                    TweenToTargetPosition(collider.gameObject.transform.position, false, Vector2.zero);
                    collider.gameObject.GetComponent<PacmanKeyMechanic>().PickUp();
                    break;
                case Tags.Tutorial:
                    // Locks moves and starts the tutorial, then glides onto the tile in
                    // MovementSpeed / 1.2 seconds (0.125 s at 0.15) and stops; the lock is left in
                    // place when the stop runs.
                    MoveIsNotAllowed = true;
                    collider.GetComponent<TutorialMechanic>().StartTutorial();
                    transform.DOMove(collider.gameObject.transform.position, MovementSpeed / 1.2f).OnComplete(StopMoving);
                    break;
            }
        }

        /// <summary>
        /// Exit effects run on leaving a tile; number and breakable tiles only react while the
        /// player's collider is enabled and the game is not paused.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collider)
        {
            switch (Utility.ParseEnum<Tags>(collider.tag, Tags.None))
            {
                case Tags.DirectionFloor:
                    IsAllowedToBatch = true;
                    break;
                // Leaving a number tile lowers its count.
                case Tags.NumberFloor:

                    if (GetComponent<CircleCollider2D>().enabled && !GamePaused)
                    {
                        collider.gameObject.GetComponent<NumberMechanic>().DecreaseNumber();
                    }

                    break;
                // A breakable tile is removed once the player leaves it.
                case Tags.BreakableFloor:
                    if (GetComponent<CircleCollider2D>().enabled && !GamePaused)
                    {
                        collider.gameObject.GetComponent<FloorBreakableMechanic>().DeleteFloor();
                    }
                    break;
            }

        }

        /// <summary>
        /// Prepares a new level: caches the managers and the animation component, sets the speed,
        /// creates fresh direction lists that Update and the validators read, and locks moves
        /// before the spawn animation, so swipes have no effect until MoveIsNotAllowed is cleared
        /// again.
        /// </summary>
        public void LevelStart()
        {
            _levelManager = Manager<LevelManager>.Instance;
            _currentActiveLevel = _levelManager.CurrentActiveLevel;
            _layoutManager = Manager<LayoutManager>.Instance;
            _playerAnimation = gameObject.GetComponent<PlayerAnimation>();

            MovementSpeed = 0.15f;
            _directionsBatch = new List<Vector2>();
            _invalidDirections = new List<Vector2>();
            _invalidAutoDirections = new List<Vector2>();
            MoveIsNotAllowed = true;
            IsAllowedToBatch = true;
            _playerAnimation.SpawnAnimation();
        }

        /// <summary>
        /// Ends the level unless it is already finished. GameOver is set first so later movement
        /// calls return early, the player stops where it stands, moves are locked, and a death
        /// animation or the tutorial sequence follows depending on the level.
        /// </summary>
        public void RunsOutOfEnergy()
        {
            if (!Manager<LevelManager>.Instance.CurrentActiveLevel.LevelIsFinished)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameBatteryDrained);

                Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver = true;
                StopMoving(transform.position);
                DisableInteractions();

                if (Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver && !_currentActiveLevel.Properties.IsTutorial)
                {
                    _playerAnimation.PlayDeathAnimation();
                }
                else if (Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver && _currentActiveLevel.Properties.IsTutorial)
                {
                    Manager<TutorialManager>.Instance.StartFirstTimeTutorialSequence();
                }
            }
        }

        /// <summary>
        /// A penalty of exactly 100 empties the battery and ends the level; any other value plays a
        /// hit animation, subtracts that much energy and, in beta builds, reports the event name to
        /// the debug panel. Every caller in this class passes 100.
        /// </summary>
        private void Penalty(float penalty, string isEvent)
        {
            if (penalty == 100f)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.SetEmptyBattery();
                RunsOutOfEnergy();
            }
            else
            {
                _playerAnimation.PlayBeingHitAnimation();
                Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.DecreaseEnergy(penalty, true, 0.1f);

                if (AppSettings.IsRunningAsBeta)
                {
                    Manager<DebugGameplayPanel>.Instance.UpdateEnergyEvent(isEvent, true, -penalty);
                }
            }
        }

        private void DisableInteractions()
        {
            MoveIsNotAllowed = true;
        }

        /// <summary>
        /// Finds the floor tile at the player's position with a ray along the current move
        /// direction, as long as the level height, on the floor layer, taking the first hit; with
        /// no hit, CurrentTile keeps its old value. A plate under the player is then used via
        /// UsePlate, while the stop methods call UseItem.
        /// </summary>
        public void GetAndSetCurrentTile()
        {
            RaycastHit2D floorCheck = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y),
                _currentMoveDirection, Manager<LayoutManager>.Instance.LevelSize.Height, _floorLayer);

            if (floorCheck.collider != null)
            {
                CurrentTile = floorCheck.collider.gameObject.GetComponent<FloorBaseMechanic>();
            }

            PressurePlateMechanic pressurePlateMechanic = GetPressurePlate();

            if (pressurePlateMechanic != null)
            {
                pressurePlateMechanic.UsePlate(this.gameObject);
            }
        }

        /// <summary>
        /// Resolves a step into a blocking object by its tag; tags not listed, including
        /// TurretWall, do nothing.
        /// </summary>
        private void InteractWithBlockable(GameObject blockObject, Vector2 currentDirection)
        {
            switch (Utility.ParseEnum<Tags>(blockObject.tag, Tags.None))
            {
                // An opened door clears the queue and re-queues the same direction, so Update
                // steps through on its next idle frame; a closed door plays a bump instead.
                case Tags.Door:
                    if (blockObject.GetComponent<DoorNormalMechanic>().InteractWithObject(true))
                    {
                        _directionsBatch.Clear();
                        InsertDirectionAsFirstInBatch(currentDirection);
                    }
                    else
                    {
                        _playerAnimation.PushObject(currentDirection, CurrentTile);
                    }

                    break;
                // The door is used first and then checked: if that opened it, the same direction
                // is re-queued as for normal doors.
                case Tags.PacmanDoor:
                    blockObject.GetComponent<PacmanDoorMechanic>().UseItem(true);

                    if (blockObject.GetComponent<PacmanDoorMechanic>().DoorIsOpen)
                    {
                        _directionsBatch.Clear();
                        InsertDirectionAsFirstInBatch(currentDirection);
                    }
                    else
                    {
                        _playerAnimation.PushObject(currentDirection, CurrentTile);
                    }

                    break;
                // Switches and buttons are triggered and the player plays a bump without moving.
                case Tags.WallSwitch:
                    blockObject.GetComponent<WallSwitchMechanic>().InteractWithObject(true);
                    _playerAnimation.PushObject(currentDirection, CurrentTile);
                    break;
                case Tags.ButtonWall:
                    blockObject.GetComponent<WallButtonMechanic>().InteractWithObject(true);
                    _playerAnimation.PushObject(currentDirection, CurrentTile);
                    break;
                // IsMoving is set before the box is told to move, so swipes and the queue wait
                // until the push completes; the box receives the direction and this player.
                case Tags.MoveBox:
                    IsMoving = true;
                    MoveBoxMechanic movebox = blockObject.GetComponent<MoveBoxMechanic>();
                    movebox.MoveWithPlayer(currentDirection, this, true);
                    break;
                case Tags.TurretWall:
                    break;
            }
        }

        public void EnableCollider()
        {
            GetComponent<CircleCollider2D>().enabled = true;
        }

        /// <summary>
        /// Locks moves for the given number of real seconds; WaitForSecondsRealtime ignores
        /// Time.timeScale, so the lock also expires while time is scaled to zero.
        /// </summary>
        public void StopMoveInteractionForTime(float time)
        {
            MoveIsNotAllowed = true;
            StartCoroutine(StopInteractionAllowed(time));
        }

        private IEnumerator StopInteractionAllowed(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            MoveIsNotAllowed = false;
        }
    }
}
