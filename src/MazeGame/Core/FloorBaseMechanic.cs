/*
 * Tracks which object has claimed this floor tile, decides from 2D raycasts whether a bridge can
 * be dropped from it toward a neighbouring tile, reports what stands on it, and leaves a fading
 * decal when it explodes. Awake caches the LevelManager. Initialize must run before any raycast
 * method, because every ray length comes from _tileSize. ObtainFloor, ClearObtainedFloor and
 * OnTriggerExit2D all work on FloorTaken as one shared claim. IsBridgePossible combines
 * IsThereAMechanicOnMe, IsThereAMechanicOnTheWall and IsOtherFloorDestroyed into a single answer
 * and keeps that answer in DropBridgeAvaible.
 */
using General.Extensions;
using MazeGame.Managers;
using UnityEngine;
using DG.Tweening;

namespace MazeGame.Core
{
    public class FloorBaseMechanic : MonoBehaviour
    {
        /// <summary>
        /// Prefab that Explode instantiates at this tile's position and scale.
        /// </summary>
        [SerializeField]
        private GameObject _decalPrefab;

        /// <summary>
        /// Walls and similar blockers, queried along the four directions by the bridge checks.
        /// </summary>
        [SerializeField]
        protected LayerMask _blockableLayer;
        /// <summary>
        /// Floor tiles, queried to find the neighbouring floor one tile away.
        /// </summary>
        [SerializeField]
        protected LayerMask _floorLayer;
        [SerializeField]
        protected LayerMask _directionLayer;

        protected LevelManager _levelManager;
        /// <summary>
        /// Set only by Initialize. Half of it reaches this tile's edge, and the full length reaches
        /// the neighbouring tile.
        /// </summary>
        private float _tileSize;
        private GameObject _currentHighlightObj;

        /// <summary>
        /// Reset to false on every IsBridgePossible call, and set to true only on the path where
        /// that call returns true.
        /// </summary>
        public bool DropBridgeAvaible { get; set; }
        public string Id { get; private set; }
        public int Row { get; set; }
        public bool IsFinishTile { get; set; }
        public FloorType IsFloorType { get; private set; }
        /// <summary>
        /// The object holding this floor, or null when the floor is free.
        /// </summary>
        public GameObject FloorTaken { get; private set; }

        public void Awake()
        {
            _levelManager = Manager<LevelManager>.Instance;
        }
        public void Start()
        {
        }
        public void Initialize(float tileSize, FloorType floorType)
        {
            _tileSize = tileSize;
            IsFloorType = floorType;
        }
        /// <summary>
        /// Claims the floor for obj when it is free. Returns true when obj now holds it or already
        /// held it, and false only when a different object holds it. Repeated calls with the same
        /// object change nothing.
        /// </summary>
        public bool ObtainFloor(GameObject obj)
        {
            // wanneer de floor nog niet in gebruik genomen is
            if (FloorTaken == null)
            {
                // neem in gebruik
                FloorTaken = obj;
            }
            // als het object niet deze is
            else if (FloorTaken != obj)
            {
                // in gebruik
                return false;
            }
            return true;
        }
        public bool IsBridgePossible()
        {
            // Cleared first, so a true value left from an earlier call cannot survive one of the
            // early returns.
            DropBridgeAvaible = false;
            // A breakable floor that has already fallen can never hold a bridge.
            if (GetType() == typeof(FloorBreakableMechanic) && GetComponent<FloorBreakableMechanic>().IsDestroyed)
            {
                return false;
            }
            // Directions are tried in this order, and the first one that passes every check
            // returns true.
            Vector2[] directions = { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
            for (int i = 0; i < directions.Length; i++)
            {
                // The half-tile ray finds only the wall on this tile's own edge. The condition
                // needs exactly one such wall and more than one floor within a full tile, meaning
                // this floor plus a neighbour.
                RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, directions[i], _tileSize / 2, _blockableLayer);
                // Controleren of de richting van de floor wel 1 hit is met een wall
                // anders kan play een overbodige bridge spawnen over een joint 
                if (hit.Length == 1 &&
                    Physics2D.RaycastAll(transform.position, directions[i], _tileSize, _floorLayer).Length > 1)
                {
                    // Doors are excluded. This tile must carry no other mechanic, the wall must
                    // carry none either, and the neighbouring floor must not be destroyed.
                    if (hit[0].collider.tag != Tags.Door.ToString() &&
                        !IsThereAMechanicOnMe() &&
                        !IsThereAMechanicOnTheWall(directions[i]) &&
                        !IsOtherFloorDestroyed(directions[i]))
                    {
                        DropBridgeAvaible = true;
                        return true;
                    }
                }
            }
            return false;
        }
        public void ClearObtainedFloor()
        {
            FloorTaken = null;
        }

        /* UITZONDERING GEVERIFIEERD
         wanneer de speler floor wilt verlaten terwijl snelheid 2x is verliest hij
         zijn obtain van de floor, dit word hier opgelost. */
        void OnTriggerExit2D(Collider2D collision)
        {
            // Only the claimant leaving clears the claim, so other colliders passing through leave
            // it in place.
            if (FloorTaken != null &&
                collision.gameObject == FloorTaken)
            {
                FloorTaken = null;
            }
        }

        /// <summary>
        /// Treats hit[1] as the neighbouring floor, with this floor at hit[0]. Any hit count other
        /// than exactly two counts as destroyed, so a missing neighbour also blocks a bridge.
        /// </summary>
        public bool IsOtherFloorDestroyed(Vector2 direction)
        {
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, direction, _tileSize, _floorLayer);
            if (hit.Length != 2)
            {
                return true;
            }
            if (hit[1].collider.GetComponent<FloorBreakableMechanic>() != null &&
                hit[1].collider.GetComponent<FloorBreakableMechanic>().IsDestroyed)
            {
                return true;
            }
            return false;
        }
        public bool IsThereAMechanicOnMe()
        {
            // A zero-direction ray works as a point query at the tile centre on every layer, and
            // this floor is itself one hit. For example, floor plus player gives two hits and
            // returns false, while floor plus player plus a box returns true.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, Vector2.zero, _tileSize / 2);
            if (hit.Length > 1)
            {
                for (int i = 0; i < hit.Length; i++)
                {
                    if (hit[i].collider.tag == Tags.Player.ToString() &&
                        hit.Length == 2)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        public DirectionMechanic GetDirectionFloorOnMe()
        {
            // Point query limited to the direction layer. Returns the DirectionMechanic of the
            // first collider found, or null.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, _tileSize / 2, _directionLayer);
            if (hit.collider != null)
            {
                return hit.collider.GetComponent<DirectionMechanic>();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike IsThereAMechanicOnMe, this ignores everything except colliders tagged PacmanDoor
        /// or MoveBox.
        /// </summary>
        public bool IsThereABlockableMechanicOnMe()
        {
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, Vector2.zero, _tileSize / 2);
            if (hit.Length > 1)
            {
                for (int i = 0; i < hit.Length; i++)
                {
                    if (hit[i].collider.CompareTag(Tags.PacmanDoor.ToString()) ||
                        hit[i].collider.CompareTag(Tags.MoveBox.ToString()))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        private bool IsThereAMechanicOnTheWall(Vector2 direction)
        {
            // Uses a full-tile ray on the blockable layer. A single hit returns false. With two or
            // more hits it returns true only when neither of the first two is a rotator wall or a
            // move box.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, direction, _tileSize, _blockableLayer);
            if (hit.Length > 1)
            {
                if (!hit[0].collider.gameObject.CompareTag(Tags.RotatorWall.ToString()) &&
                    !hit[1].collider.gameObject.CompareTag(Tags.RotatorWall.ToString()) &&
                    !hit[0].collider.gameObject.CompareTag(Tags.MoveBox.ToString()) &&
                    !hit[1].collider.gameObject.CompareTag(Tags.MoveBox.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Spawns a decal copy at this tile, parents it to the level, fades its alpha to zero over
        /// two seconds and then destroys it. The floor itself is left unchanged.
        /// </summary>
        public void Explode()
        {
            GameObject decal = Instantiate(_decalPrefab);
            decal.transform.position = transform.position;
            decal.transform.localScale = transform.localScale;

            decal.transform.SetParent(Manager<LevelManager>.Instance.LevelTransform);

            decal.GetComponent<SpriteRenderer>().DOFade(0, 2.0f).OnComplete(() =>
            {
                Destroy(decal.gameObject);
            });
        }
    }
}
