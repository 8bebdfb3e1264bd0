/*
 * Moves an enemy along a list of grid nodes, either back and forth or round a loop, one tile at a
 * time, and reacts to what it runs into. Initialize places it on node 0 and starts the body
 * animations; movement begins when the level switches to PLAYING. Each leg goes through
 * TweenMoveEnemy, which collects the floor tiles up to the target node, and TweenMove, which
 * chains one tween per tile and checks the next tile before each step. Reaching the node calls
 * SetAndMoveTowardsNextTargetNode, which picks the next target and starts the next leg. Obstacles
 * send it through MoveBack and IsPathBlocked, which may reverse _step and swap nodes, or into
 * CheckPathStillBlocked polling; _currentNode, _targetNode, _step and _moveSeq are shared state
 * that each of these paths reads and rewrites.
 */
using System.Collections;
using System.Collections.Generic;
using MazeGame.Managers;
using General.Util;
using General.Extensions;
using DG.Tweening;
using UnityEngine;
using static MazeGame.Core.ActiveLevel;

namespace MazeGame.Core
{
    public class EnemyMechanic : FloorPuzzleElementBaseMechanic
    {
        public float Damage { get; private set; }

        [SerializeField]
        private LayerMask _floorLayer;

        [SerializeField]
        private LayerMask _blockableLayer;

        [SerializeField]
        private LayerMask _moveBlockableLayer;

        [SerializeField]
        private LayerMask _pressurePlateLayer;

        [SerializeField]
        private LayerMask _blockableBreakableFloor;


        [SerializeField]
        private GameObject _deathParticle;

        /// <summary>
        /// Tile centres of the current leg, rebuilt by SetPathTiles; _nodes holds the route's
        /// corner nodes.
        /// </summary>
        private List<Vector2> _currentPathNodes;
        private List<Vector2> _nodes;
        private Transform _bottomBlade;
        private Transform _topBlade;
        private Transform _centerSphere;

        /// <summary>
        /// Seconds per tile: the reciprocal of the speed passed to Initialize.
        /// </summary>
        private float _speed;

        private bool _isLooping;
        private Coroutine _pathStillBlocked;
        /// <summary>
        /// _currentNode is the node last reached, _targetNode the one being approached, and _step
        /// (+1 or -1) the direction of travel through _nodes.
        /// </summary>
        private int _currentNode;
        private int _targetNode;
        private int _step;
        private float _tilesize;
        private Vector2 _currentDirection;
        /// <summary>
        /// Floor reserved through ObtainFloor for the next step; it is released when a later
        /// reservation succeeds.
        /// </summary>
        private FloorBaseMechanic _currentObtainedFloor;
        private bool _wasPaused;
        private Sequence _moveSeq;

        private bool _isInitialized;

        /// <summary>
        /// Floor the enemy stands on, set on trigger entry. MoveBack returns to its centre and
        /// BlockableObjectNextTile measures from it, so it must be set before either runs.
        /// </summary>
        private GameObject _currentFloor;
        public void Initialize(float speed, List<Vector2> nodes, bool isLooping, float damage, float tilesize)
        {
            // Example: a speed of 4 gives 0.25 s per tile.
            _speed = 1 / speed;
            _nodes = nodes;
            _isLooping = isLooping;
            _step = 1;
            Damage = damage;
            // The enemy starts heading from node 0 to node 1, so nodes needs at least two entries.
            _targetNode = 1;

            // Child order is fixed: 0 is the bottom blade, 1 the top blade, 2 the centre sphere.
            _bottomBlade = transform.GetChild(0);
            _topBlade = transform.GetChild(1);
            _centerSphere = transform.GetChild(2);
            _tilesize = tilesize;

            // _currentNode is 0 from Awake, so the enemy is snapped onto the first node.
            transform.position = _nodes[_currentNode];
            _moveSeq = DOTween.Sequence();

            _isInitialized = true;
            AnimateBodyParts();

        }

        /// <summary>
        /// Runs before Initialize, whose node list replaces the empty one created here.
        /// </summary>
        public new void Awake()
        {
            base.Awake();
            _wasPaused = false;
            _currentNode = 0;
            _nodes = new List<Vector2>();
            _currentPathNodes = new List<Vector2>();

        }
        private void Start()
        {
            // Movement is started from OnGamePlayModeChange, not from Initialize.
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange += OnGamePlayModeChange;
        }

        public new void OnDestroy()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.OnGamePlayingModeChange -= OnGamePlayModeChange;
            // Stops the polling coroutine and kills the sphere tweens and the move sequence, so
            // their callbacks do not run after destruction.
            if (_pathStillBlocked != null)
            {
                StopCoroutine(_pathStillBlocked);
            }

            _centerSphere.DOKill();
            _moveSeq.Kill();
        }

        private void OnGamePlayModeChange(GamePlayMode gamePlayMode)
        {
            // Only a change to PLAYING from a mode other than PAUSED starts a leg, so resuming
            // from a pause does not start another leg on top of the current one.
            if ((gamePlayMode == GamePlayMode.PLAYING) && (levelManager.CurrentActiveLevel.PreviousGamePlayMode != GamePlayMode.PAUSED))
            {
                OnLevelStarted();
            }
        }


        private void OnTriggerExit2D(Collider2D collision)
        {
            // Stops listening to a breakable floor once the enemy leaves it, so only a floor it is
            // on can trigger MoveBackFromBreakableFloor.
            if (collision.gameObject.GetComponent<FloorBreakableMechanic>() != null)
            {
                collision.gameObject.GetComponent<FloorBreakableMechanic>().FloorIsBeingDestroyedEvent -= MoveBackFromBreakableFloor;
            }
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            Tags tag = Utility.ParseEnum(collider.tag, Tags.None);

            // A floor only becomes the current floor when no blockable is on it.
            if (collider.gameObject.GetComponent<FloorBaseMechanic>() != null)
            {
                if (collider.gameObject.GetComponent<FloorBaseMechanic>().IsThereABlockableMechanicOnMe() == false)
                {
                    _currentFloor = collider.gameObject;
                }
            }

            if (collider.gameObject.GetComponent<FloorBreakableMechanic>() != null)
            {
                collider.gameObject.GetComponent<FloorBreakableMechanic>().FloorIsBeingDestroyedEvent += MoveBackFromBreakableFloor;
            }

            // A projectile removes itself and the enemy; a spike floor removes only the enemy.
            if (tag == Tags.TurretProjectile)
            {
                Destroy(collider.gameObject);
                DestroyEnemy();
                return;
            }

            if (tag == Tags.SpikeFloor)
            {
                DestroyEnemy();
                return;
            }

            // These tags count as obstacles, and touching one sends the enemy back to its current
            // floor, except in the cases below.
            if (tag == Tags.Door || tag == Tags.RotatorWall || tag == Tags.MoveBox || tag == Tags.BreakableJoint)
            {
                if (tag == Tags.BreakableJoint)
                {
                    // Breakable joints only block while they are on the Blockable layer, and they
                    // are ignored once the floor under the enemy has broken.
                    if (collider.gameObject.layer != LayerMask.NameToLayer(Layermasks.Blockable.ToString()))
                    {
                        return;
                    }

                    if (_currentFloor.GetComponent<FloorBreakableMechanic>() != null)
                    {
                        if (_currentFloor.GetComponent<FloorBreakableMechanic>().IsDestroyed)
                        {
                            return;
                        }
                    }

                }

                if (tag == Tags.Door)
                {
                    // A door is ignored once the enemy is at least as close to the target node as
                    // the door is.
                    if (EnemyFurtherThanDoor(collider.gameObject.GetComponent<DoorNormalMechanic>()))
                    {
                        return;
                    }
                }

                MoveBack();
            }
        }


        public void OnLevelStarted()
        {
            // Starts the first leg toward _targetNode.
            TweenMoveEnemy(_nodes[_targetNode]);
        }
        private void AnimateBodyParts()
        {
            // All three loops run forever; the blades turn in opposite directions, one full turn
            // every 1.5 s.
            _centerSphere.DOPunchScale(new Vector3(0.2f, 0.2f, 0), 1.5f, 1, 0).SetLoops(-1);
            _topBlade.DOBlendableRotateBy(new Vector3(0, 0, 360), 1.5f, RotateMode.FastBeyond360).SetLoops(-1);
            _bottomBlade.DOBlendableRotateBy(new Vector3(0, 0, -360), 1.5f, RotateMode.FastBeyond360).SetLoops(-1);
        }
        /// <summary>
        /// Example: with the target at (4,0), the door at (2,0) and the enemy at (3,0), the enemy's
        /// distance of 1 is at most the door's distance of 2, so the result is true and the door is
        /// behind the enemy.
        /// </summary>
        private bool EnemyFurtherThanDoor(DoorNormalMechanic door)
        {
            float distance = Vector2.Distance(_nodes[_targetNode], door.transform.position);

            if (Vector2.Distance(_nodes[_targetNode], transform.position) <= distance)
            {
                return true;
            }

            return false;
        }
        public void DestroyEnemy()
        {
            // The death sound is skipped while a pop-up is open.
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameEnemyDeath, 1, 0);
            }

            GameObject deathParticle = Instantiate(_deathParticle, transform.position, Quaternion.identity);
            // The particle takes the enemy's scale and parent, so it stays in the scene after the
            // enemy is destroyed.
            deathParticle.transform.localScale = transform.localScale;
            deathParticle.transform.SetParent(transform.parent);
            _wasPaused = false;
            Destroy(gameObject);
        }
        private PressurePlateMechanic GetPressurePlate()
        {
            // The zero direction turns this cast into a test of the point under the enemy.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, _tilesize / 4,
                  _pressurePlateLayer);

            if (hit.collider != null)
            {
                return hit.collider.GetComponent<PressurePlateMechanic>();
            }

            return null;
        }

        private void TweenMoveEnemy(Vector2 targetPosition)
        {
            // The destination is always _nodes[_targetNode], which replaces the argument, so
            // callers must set _targetNode first.
            targetPosition = _nodes[_targetNode];
            SetPathTiles(transform.position, targetPosition);

            // TweenMove uses this direction for the blocking checks and as the last step, dir *
            // _tilesize.
            Vector2 dir = (targetPosition - (Vector2)transform.position).normalized;

            TweenMove(_currentPathNodes, dir);
        }
        private void TweenMove(List<Vector2> nodes, Vector2 dir)
        {
            _currentDirection = dir;

            // Each leg builds a fresh sequence; MoveBack kills it to abort the leg.
            _moveSeq = DOTween.Sequence();

            // If the first tile ahead is taken, the leg never starts and the enemy goes back
            // through MoveBack.
            if (BlockableObjectNextTile(transform.position, dir))
            {
                MoveBack();
                return;
            }


            // One tween per path tile; an empty path appends nothing, and the enemy stops moving
            // on.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (i != nodes.Count - 1)
                {
                    _moveSeq
                       .Append(
                       transform.DOMove(nodes[i], _speed).SetEase(Ease.Linear)
                       .OnComplete(() =>
                       {
                           // After each tile the enemy presses any plate under it and checks the
                           // next tile; a MoveBack here kills the rest of the sequence.
                           PressurePlateMechanic pressurePlate = GetPressurePlate();
                           if (pressurePlate != null)
                           {
                               pressurePlate.UsePlate(gameObject);
                           }

                           if (BlockableObjectNextTile(transform.position, dir))
                           {
                               MoveBack();
                               return;
                           }
                       }
                        ));
                }
                else
                {
                    // previousTargetNode is the node the enemy will head to after the target.
                    // Example: nodes (0,0), (3,0), (3,2) with step 1, target 1 and no looping give
                    // node 2, so previousDir points up while dir points right.
                    int previousTargetNode = 0;

                    // Setze den Drehpunkt für den letzten Punkt anhand Step, Index des TargetPunktes und ob man Looping ist
                    if (_step == 1 && _targetNode == _nodes.Count - 1 && _isLooping == false)
                    {
                        previousTargetNode = _targetNode - 1;
                    }
                    else if (_step == 1 && _targetNode < _nodes.Count - 1)
                    {
                        previousTargetNode = _targetNode + 1;
                    }
                    else if (_step == 1 && _targetNode == _nodes.Count - 1 && _isLooping == true)
                    {
                        previousTargetNode = 0;
                    }
                    else if (_step == -1 && _targetNode == 0 && _isLooping == false)
                    {
                        previousTargetNode = 1;
                    }
                    else if (_step == -1 && _targetNode == 0 && _isLooping == true)
                    {
                        previousTargetNode = _nodes.Count - 1;
                    }
                    else if (_step == -1 && _targetNode > 0)
                    {
                        previousTargetNode = _targetNode - 1;
                    }

                    Vector2 previousDir = (_nodes[previousTargetNode] - _nodes[_targetNode]).normalized;


                    // Same direction means the route runs straight through the target, so the last
                    // tile is a plain linear step.
                    if (previousDir == dir)
                    {
                        // The step is relative, dir * _tilesize, so it assumes the target lies
                        // exactly one tile beyond the previous path tile.
                        _moveSeq
                        .Append(
                        transform.DOBlendableLocalMoveBy(dir * _tilesize, _speed).SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            PressurePlateMechanic pressurePlate = GetPressurePlate();
                            if (pressurePlate != null)
                            {
                                pressurePlate.UsePlate(gameObject);
                            }

                            // Only here is the target counted as reached;
                            // SetAndMoveTowardsNextTargetNode then starts the next leg.
                            _currentNode = _targetNode;

                            SetAndMoveTowardsNextTargetNode();
                        }
                        ));
                    }
                    else
                    {
                        // At a turn or reversal the last tile takes three times as long with an
                        // OutBack ease, overshooting slightly before it settles.
                        _moveSeq
                        .Append(
                        transform.DOBlendableLocalMoveBy(dir * _tilesize, _speed * 3).SetEase(Ease.OutBack, 1)
                        .OnComplete(() =>
                        {
                            PressurePlateMechanic pressurePlate = GetPressurePlate();
                            if (pressurePlate != null)
                            {
                                pressurePlate.UsePlate(gameObject);
                            }

                            _currentNode = _targetNode;
                            SetAndMoveTowardsNextTargetNode();
                        }
                        ));
                    }
                }
            }

        }

        /// <summary>
        /// Checks the tile one step away in the given direction and, if it is free, reserves it.
        /// </summary>
        private bool BlockableObjectNextTile(Vector2 fromPos, Vector2 direction)
        {
            // While the collider is off during recovery, nothing counts as blocking.
            if (GetComponent<CircleCollider2D>().enabled == false)
            {
                return false;
            }

            RaycastHit2D[] hitBlockables = Physics2D.RaycastAll(fromPos, direction, _tilesize,
            _blockableLayer);

            if (hitBlockables.Length > 0)
            {
                // Any blockable within one tile other than the enemy itself blocks.
                for (int index = 0; index < hitBlockables.Length; index++)
                {
                    if (hitBlockables[index].collider.gameObject != gameObject)
                    {
                        return true;
                    }


                }
            }

            // The floor lookup is one tile from the current floor's centre, not from the enemy's
            // position.
            RaycastHit2D hitFloor = Physics2D.Raycast((Vector2)_currentFloor.transform.position + (direction * _tilesize), Vector2.zero, 0.1f, _floorLayer);

            if (hitFloor.collider != null)
            {
                // A failed reservation blocks, except when the player holds that tile, so the
                // enemy still moves onto the player.
                if (hitFloor.collider.GetComponent<FloorBaseMechanic>().ObtainFloor(gameObject) == false)
                {
                    if (hitFloor.collider.GetComponent<FloorBaseMechanic>().FloorTaken.CompareTag(Tags.Player.ToString()))
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    // On success the previous reservation is released before the new floor is
                    // recorded.
                    if (_currentObtainedFloor != null)
                    {
                        _currentObtainedFloor.ClearObtainedFloor();
                    }
                    _currentObtainedFloor = hitFloor.collider.GetComponent<FloorBaseMechanic>();
                }
            }

            // No floor ahead also counts as free.
            return false;
        }

        /// <summary>
        /// Recovers when the floor under the enemy breaks or it is boxed in: it aborts the leg,
        /// snaps to the current floor, aims back at the node last reached and reverses.
        /// </summary>
        private void MoveBackFromBreakableFloor()
        {
            _moveSeq.Kill();

            // The collider stays off for twice _speed (0.5 s at speed 4), so triggers and
            // BlockableObjectNextTile ignore the enemy while it recovers.
            GetComponent<CircleCollider2D>().enabled = false;
            transform.position = _currentFloor.transform.position;

            _targetNode = _currentNode;
            SwitchStep();
            MoveBack();

            StartCoroutine(WaitForEnableCollision());
        }

        private IEnumerator WaitForEnableCollision()
        {
            yield return new WaitForSeconds(_speed * 2);
            GetComponent<CircleCollider2D>().enabled = true;
        }

        /// <summary>
        /// Returns to the centre of the current floor, then decides how to continue.
        /// </summary>
        private void MoveBack()
        {
            _moveSeq.Kill();
            transform.DOMove(_currentFloor.transform.position, _speed).OnComplete(() =>
            {
                bool onCurrentNode = false;
                // Exact equality only holds when the enemy sits precisely on the node.
                if ((Vector2)transform.position == _nodes[_currentNode])
                {
                    onCurrentNode = true;
                }

                // If blocked, the enemy polls until the way clears. Otherwise either the target
                // node was reached, which starts the next leg, or the leg toward _targetNode
                // resumes; IsPathBlocked may already have changed _targetNode and _step.
                if (IsPathBlocked(onCurrentNode))
                {
                    _pathStillBlocked = StartCoroutine(CheckPathStillBlocked(onCurrentNode));
                }
                else
                {
                    if ((Vector2)transform.position == _nodes[_targetNode])
                    {
                        _currentNode = _targetNode;
                        SetAndMoveTowardsNextTargetNode();
                    }
                    else
                    {
                        TweenMoveEnemy(_nodes[_targetNode]);
                    }
                }

            });
        }

        /// <summary>
        /// Die onCurrentNode ist dazu da die absichtliche Sackgasse zu unterscheiden 
        /// </summary>
        private bool IsPathBlocked(bool isOnCurrentNode)
        {
            Vector2 dirToTargetTile = (_nodes[_targetNode] - (Vector2)transform.position).normalized;
            Vector2 dirToCurrentTile = (_nodes[_currentNode] - (Vector2)transform.position).normalized;

            // The counts treat one hit as the enemy's own collider, so more than one means another
            // blockable within a tile, and exactly one means that side is clear.
            RaycastHit2D[] hitsTowardCurrent = Physics2D.RaycastAll(transform.position, dirToCurrentTile, _tilesize, _blockableLayer);
            RaycastHit2D[] hitsTowardTarget = Physics2D.RaycastAll(transform.position, dirToTargetTile, _tilesize, _blockableLayer);

            if (hitsTowardCurrent.Length > 1 && hitsTowardTarget.Length > 1)
            {
                return true;
            }

            // When the target side is blocked and the enemy stands on its current node, it tries
            // to turn round instead of waiting.
            if (hitsTowardTarget.Length > 1 && isOnCurrentNode)
            {
                if (_currentNode != 0 && _currentNode != _nodes.Count - 1)
                {
                    // On an interior node, if the node it came from (_currentNode - _step) is
                    // clear, the enemy heads there and reverses. Example: at node 2 with step 1 it
                    // targets node 1, and step becomes -1.
                    Vector2 dirWithCurrentStep = (_nodes[_currentNode - _step] - (Vector2)transform.position).normalized;
                    int rayCount = Physics2D.RaycastAll(transform.position, dirWithCurrentStep, _tilesize, _blockableLayer).Length;
                    if (rayCount == 1)
                    {
                        _targetNode = _currentNode - _step;
                        SwitchStep();
                        return false;
                    }
                }
                else
                {
                    // At a looping endpoint the enemy takes the neighbour on the other side of the
                    // wrap; for example, at node 0 with step 1 the new target is the last node and
                    // step becomes -1.
                    if (((_currentNode == 0 && _isLooping == true) || (_currentNode == _nodes.Count - 1 && _isLooping == true)))
                    {
                        if (_currentNode == 0)
                        {
                            if (_step > 0)
                            {
                                _targetNode = _nodes.Count - 1;
                            }
                            else
                            {
                                _targetNode = 1;
                            }
                        }

                        if (_currentNode == _nodes.Count - 1)
                        {
                            if (_step < 0)
                            {
                                _targetNode = 0;
                            }
                            else
                            {
                                _targetNode = _currentNode - 1;
                            }
                        }
                        SwitchStep();
                        return false;
                    }

                }
                // A non-looping endpoint, or an interior node whose way back is blocked, waits.
                return true;
            }

            if (hitsTowardTarget.Length == 1)
            {
                return false;
            }

            // When only the current-node side is clear, current and target are swapped and the
            // step is reversed, so the enemy heads back the way it came.
            if (hitsTowardCurrent.Length == 1)
            {
                int temp = _targetNode;
                _targetNode = _currentNode;
                _currentNode = temp;
                SwitchStep();
                return false;
            }

            // No hits on either side also counts as clear.
            return false;
        }

        /// <summary>
        /// Returns true only when each of the four half-tile casts hits at least one MoveBox-tagged
        /// collider; an empty direction, or one with no move box, gives false.
        /// </summary>
        private bool IsStuckInMoveBox()
        {
            Vector2[] dirs = { Vector2.up, Vector2.right, Vector2.down, Vector2.left };

            for (int index = 0; index < dirs.Length; index++)
            {
                RaycastHit2D[] hitsBlockable = Physics2D.RaycastAll(transform.position, dirs[index], _tilesize / 2, _blockableLayer);
                if (hitsBlockable.Length == 0)
                {
                    return false;
                }
                else
                {
                    bool isMoveBox = false;
                    for (int blIndex = 0; blIndex < hitsBlockable.Length; blIndex++)
                    {

                        if (hitsBlockable[blIndex].collider.CompareTag(Tags.MoveBox.ToString()))
                        {
                            isMoveBox = true;
                            break;
                        }
                    }

                    if (isMoveBox == false)
                    {
                        return false;
                    }

                }

            }
            return true;
        }
        private IEnumerator CheckPathStillBlocked(bool onCurrentNode)
        {
            // Being boxed in or standing on a broken floor ends polling and starts recovery at
            // once.
            if (IsStuckInMoveBox())
            {
                MoveBackFromBreakableFloor();
                yield break;
            }

            if (_currentFloor.GetComponent<FloorBreakableMechanic>() != null)
            {
                if (_currentFloor.GetComponent<FloorBreakableMechanic>().IsDestroyed)
                {
                    MoveBackFromBreakableFloor();
                    yield break;
                }
            }

            // Polls every 0.3 s; each new round starts a fresh coroutine and stores it, so
            // OnDestroy stops the latest one.
            yield return new WaitForSeconds(0.3f);

            Vector2 dirToTargetTile = (_nodes[_targetNode] - (Vector2)transform.position).normalized;
            Vector2 dirToCurrentTile = (_nodes[_currentNode] - (Vector2)transform.position).normalized;

            RaycastHit2D[] hitsTowardCurrent = Physics2D.RaycastAll(transform.position, dirToCurrentTile, _tilesize, _blockableLayer);
            RaycastHit2D[] hitsTowardTarget = Physics2D.RaycastAll(transform.position, dirToTargetTile, _tilesize, _blockableLayer);

            // If both sides are still blocked, it polls again. If the target side is clear or the
            // enemy is off its current node, the leg resumes; otherwise it keeps polling.
            if (hitsTowardCurrent.Length > 1 && hitsTowardTarget.Length > 1)
            {
                _pathStillBlocked = StartCoroutine(CheckPathStillBlocked(onCurrentNode));
            }
            else if (hitsTowardTarget.Length <= 1 || dirToCurrentTile != Vector2.zero)
            {
                TweenMoveEnemy(_nodes[_currentNode]);
            }
            else
            {
                _pathStillBlocked = StartCoroutine(CheckPathStillBlocked(onCurrentNode));
            }
        }

        /// <summary>
        /// Collects the centres of the floor tiles hit along the straight line to the target and
        /// skips the first hit, which is taken as the tile the enemy starts on. Example: with tile
        /// size 1, from (0,0) to (3,0) the tiles at 0 to 3 are hit, and the path is (1,0), (2,0),
        /// (3,0).
        /// </summary>
        private void SetPathTiles(Vector2 currentTile, Vector2 targetTile)
        {
            Vector2 dir = (targetTile - currentTile).normalized;
            float distance = Vector2.Distance(currentTile, targetTile);

            RaycastHit2D[] hits = Physics2D.RaycastAll(currentTile, dir, distance, _floorLayer);

            _currentPathNodes = new List<Vector2>();

            for (int index = 1; index < hits.Length; index++)
            {
                _currentPathNodes.Add(hits[index].collider.gameObject.transform.position);
            }
        }

        private GameObject GetCurrentTile()
        {
            GameObject obj = null;

            RaycastHit2D hit = Physics2D.Raycast(transform.position, _currentDirection, _tilesize / 2, _floorLayer);
            if (hit.collider != null)
            {
                obj = hit.collider.gameObject;
            }

            return obj;
        }
        private void SetAndMoveTowardsNextTargetNode()
        {
            // Non-looping routes ping-pong: the step is forced to +1 at node 0 and to -1 at the
            // last node. Example with 3 nodes: at node 2 the step becomes -1 and the target
            // becomes 1.
            if (!_isLooping)
            {
                if (_currentNode == 0)
                {
                    _step = 1;
                }
                else if (_currentNode >= _nodes.Count - 1)
                {
                    _step = -1;
                }

                _targetNode = _currentNode + _step;
            }
            else
            {
                // Looping routes wrap: with 4 nodes and step 1, node 3 gives target 4, which
                // becomes 0.
                _targetNode = _currentNode + _step;

                if (_targetNode > _nodes.Count - 1)
                {
                    _targetNode = 0;
                }

                if (_targetNode < 0)
                {
                    _targetNode = _nodes.Count - 1;
                }
            }

            TweenMoveEnemy(_nodes[_currentNode]);
        }
        /// <summary>
        /// Reverses travel through _nodes; each caller pairs it with a new _targetNode.
        /// </summary>
        private void SwitchStep()
        {
            _step = -_step;
        }
    }
}
