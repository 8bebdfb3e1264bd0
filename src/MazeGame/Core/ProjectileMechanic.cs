/*
 * Moves a projectile tile by tile with DOTween tweens and reacts to what it reaches.
 * SetupProjectile sets direction and speed and starts MoveProjectile. MoveProjectile raycasts one
 * tile ahead: if clear it tweens to the next tile centre, otherwise to just short of the hit
 * point. When each tween completes, the projectile either continues, turns on a direction floor,
 * or handles the object it reached in CollideWithObject. Trigger contacts can also destroy it or
 * push a box. Destruction always spawns an explosion effect and reports back to the active level
 * unless the level started the removal.
 */
using DG.Tweening;
using MazeGame.Managers;
using UnityEngine;
using General.Util;
using General.Extensions;

namespace MazeGame.Core
{
    public class ProjectileMechanic : MonoBehaviour
    {
        [SerializeField] private LayerMask _floorLayer;
        [SerializeField] private LayerMask _blockableLayer;
        [SerializeField] private LayerMask _directionLayer;

        [SerializeField] private GameObject _explodeParticle;
        [SerializeField] private Transform _positionExplode;
        
        private LevelManager levelManager;
        private LevelProperties levelProperties;
        private Vector2 _newDirection;
        private float _speed;

        private bool _wasPaused;
        private bool _fromActiveLevelDestroyed;
        /// <summary>
        /// Seconds per tile at speed 1; the tween duration divides it by _speed.
        /// </summary>
        private const float MOVEMENTSPEED = 0.15f;
        
        private float Damage { get; set; }
        public Vector2 Direction { get; set; }
        
        /// <summary>
        /// Runs before Start and SetupProjectile, so the level parent and the tile size are ready
        /// before the first move.
        /// </summary>
        private void Awake()
        {
            levelManager = Manager<LevelManager>.Instance;
            transform.parent = levelManager.LevelTransform;
            levelProperties = levelManager.CurrentActiveLevel.Properties;
        }

        private void Start()
        {
            // Removes the projectile after 20 s even if nothing destroyed it earlier.
            Destroy(gameObject, 20f);
            transform.localScale = new Vector3(levelProperties.TileSize, levelProperties.TileSize, levelProperties.TileSize);
        }
        
        public GameObject GetCurrentTile()
        {
            // Looks half a tile ahead on the floor layer for the tile the projectile is on;
            // returns null when no floor is found.
            RaycastHit2D hitFloors = Physics2D.Raycast(transform.position, Direction, levelProperties.TileSize / 2f, _floorLayer);
            if (hitFloors.collider != null)
            {
                return hitFloors.collider.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Used when the level removes the projectile itself; the flag stops OnDestroy from
        /// reporting the removal back to the level.
        /// </summary>
        public void DestroyProjectile()
        {
            _fromActiveLevelDestroyed = true;
            Destroy(gameObject);
        }

        /// <summary>
        /// Spawns the explosion under the same parent, at the explode point and scale, and removes
        /// it after 1 s. Killing the tweens keeps their completion callbacks from running on the
        /// destroyed projectile.
        /// </summary>
        private void OnDestroy()
        {
            GameObject particle = Instantiate(_explodeParticle);
            particle.transform.SetParent(transform.parent);
            particle.transform.position = _positionExplode.position;
            particle.transform.localScale = transform.localScale;
            
            Destroy(particle, 1f);
            transform.DOKill(false);
            
            if (!_fromActiveLevelDestroyed && levelManager.CurrentActiveLevel != null)
            {
                this.levelManager.CurrentActiveLevel.DestroyProjectile(gameObject);
            }
        }

        /// <summary>
        /// Trigger contacts: a door, rotator wall or spike floor destroys the projectile. A
        /// breakable joint does so only while it is on the Blockable layer. A move box is pushed in
        /// the flight direction first. Any other tag leaves it flying.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.tag == Tags.Door.ToString())
            {
                Destroy(gameObject);
                return;
            }
            
            Tags tag = Utility.ParseEnum(collider.tag, Tags.None);
            
            switch (tag)
            {
                case Tags.RotatorWall: Destroy(gameObject); break;
                case Tags.SpikeFloor: Destroy(gameObject); break; 
                case Tags.BreakableJoint:
                    if (collider.gameObject.layer == LayerMask.NameToLayer(Layermasks.Blockable.ToString()))
                    {
                        Destroy(gameObject);
                    }
                    break;
                case Tags.MoveBox: 
                    collider.gameObject.GetComponent<MoveBoxMechanic>().MoveByProjectile(Direction, transform.position);
                    Destroy(gameObject); 
                    break;
            }
        }

        /// <summary>
        /// Handles the blocking object reached at the end of a tween. Switches and wall buttons are
        /// activated before the projectile is removed. A direction floor snaps the projectile to
        /// the floor's centre and turns it instead.
        /// </summary>
        private void CollideWithObject(Collider2D collider)
        {
            if (collider.gameObject.tag == Tags.Joint.ToString() || 
                collider.gameObject.tag == Tags.Door.ToString())
            {
                Destroy(gameObject);
                return;
            }
            
            switch (Utility.ParseEnum(collider.tag, Tags.None))
            {
                case Tags.MoveBox:
                    collider.gameObject.GetComponent<MoveBoxMechanic>().MoveByProjectile(Direction, transform.position);
                    Destroy(gameObject);
                    break;
                case Tags.RotatorWall:
                   Destroy(gameObject);
                    break;
                case Tags.WallSwitch:
                    collider.gameObject.GetComponent<WallSwitchMechanic>().InteractWithObject(false);
                    Destroy(gameObject);
                    break;
                case Tags.ButtonWall:
                    collider.gameObject.GetComponent<WallButtonMechanic>().InteractWithObject(false);
                    Destroy(gameObject);
                    break;
                case Tags.DirectionFloor:
                    transform.position = collider.gameObject.transform.position;
                    _newDirection = collider.gameObject.GetComponent<DirectionMechanic>().MoveTowardsDirection;
                    GoNewDirection();
                    return;
                case Tags.SpikeFloor: Destroy(gameObject); break;
                case Tags.BreakableJoint: 
                    if (collider.gameObject.layer == LayerMask.NameToLayer(Layermasks.Blockable.ToString()))
                    {
                        Destroy(gameObject);
                    }
                    break;
            }
            // Every path except turning on a direction floor ends here, so the projectile is
            // destroyed.
            Destroy(gameObject);
        }

        private RaycastHit2D GetCollisionAhead()
        {
            return Physics2D.Raycast(transform.position, Direction, levelProperties.TileSize, _blockableLayer);
        }
        
        /// <summary>
        /// The duration scales with distance in tiles: one tile at tile size 1 and speed 2 takes 1
        /// * 0.15 / 2 = 0.075 s. If a collider was the target, a fresh raycast on arrival decides
        /// the result. A path that has cleared in the meantime lets the projectile keep moving,
        /// otherwise it collides. Without a target it turns on a direction tile under it or moves
        /// on.
        /// </summary>
        public void TweenToTargetPosition(Vector3 _newPosition, Collider2D collision = null)
        {
            transform.DOKill(false);
            var distance = Vector2.Distance(transform.position, _newPosition);
            var duration = (distance/ levelProperties.TileSize) * MOVEMENTSPEED / _speed;
            
            transform.DOMove(_newPosition, duration, false).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (collision != null)
                {
                    var collisionAhead = GetCollisionAhead();
                    
                    if (collisionAhead.collider == null)
                    {
                        MoveProjectile(false);
                        return;
                    }

                    CollideWithObject(collision);
                }
                else
                {
                    var directionMechanic = OnDirectionMechanic();
                    if (directionMechanic != null)
                    {
                        _newDirection = directionMechanic.MoveTowardsDirection;
                        GoNewDirection();
                    }
                    else
                    {
                        MoveProjectile(false);
                    }
                }
            });
        }

        private DirectionMechanic OnDirectionMechanic()
        {
            // A zero direction makes this a point check for a direction tile under the
            // projectile's centre.
            RaycastHit2D hitDirection = Physics2D.Raycast(transform.position, Vector2.zero, 0.1f, _directionLayer);
            
            if (hitDirection.collider != null)
            {
                return hitDirection.collider.GetComponent<DirectionMechanic>();
            }
            return null;
        }
        
        private Collider2D OnCollidingObject()
        {
            RaycastHit2D hitObjectOnTop = Physics2D.Raycast(transform.position, Direction, levelProperties.TileSize * 0.1f, _blockableLayer);
            if (hitObjectOnTop.collider != null)
            {
                return hitObjectOnTop.collider;
            }
            
            return null;
        }

        /// <summary>
        /// Rotates the sprite to the new heading, clears any physics velocity so only the tweens
        /// move it, and takes the next step.
        /// </summary>
        private void GoNewDirection()
        {
            Direction = _newDirection;
            
            var angle = Mathf.Atan2(_newDirection.y, _newDirection.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            
            MoveProjectile(false);
        }
        
        /// <summary>
        /// A new projectile first tweens to the centre of its current tile. Later steps add one
        /// tile in the flight direction, so a projectile at (2,0) moving right with tile size 1
        /// heads for (3,0).
        /// </summary>
        private void MoveProjectile(bool newlyCreated)
        {
            RaycastHit2D hitObjectOnTop = GetCollisionAhead(); 
            
            if (hitObjectOnTop.collider == null)
            {
                var targetPosition = GetCurrentTile().transform.position;
                if (!newlyCreated)
                {
                    targetPosition += (Vector3)Direction* levelProperties.TileSize;
                }
                
                TweenToTargetPosition(targetPosition);
                return;
            }
            TweenToTargetPosition(CollisionCorrection(hitObjectOnTop.point), hitObjectOnTop.collider);
        }

        /// <summary>
        /// Pulls the target back along the flight path by half the sprite's size on that axis.
        /// Moving right with an x extent of 0.2, a hit at (3,0) becomes (2.8,0).
        /// </summary>
        private Vector2 CollisionCorrection(Vector2 hitPoint)
        {
            if (Direction.x != 0)
            {
                hitPoint += -Direction * GetComponent<SpriteRenderer>().bounds.extents.x;
            }
            else
            {
                hitPoint += -Direction * GetComponent<SpriteRenderer>().bounds.extents.y;
            }

            return hitPoint;
        }
        
        /// <summary>
        /// Rotation is skipped for a zero direction, since the angle would be meaningless.
        /// </summary>
        public void SetupProjectile(Vector2 direction, float speed, float damage)
        {
            _speed = speed;
            
            Direction = direction;
            Damage = damage;

            if (direction != Vector2.zero)
            {
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }

            MoveProjectile(true);
        }
    }
}
