/*
 * Rotates a floor tile by 90 degrees and carries nearby walls and doors along. Each
 * ExecuteMechanic call casts rays up, right, down and left for one tile and makes the walls or
 * doors it finds children of this tile, then tweens a local 90 degree turn over 0.25 s. A move box
 * on the tile is rotated by the same amount when the tween starts. A direction tile under it is
 * re-enabled when the tween ends. The turn is clockwise or anticlockwise as set by Initialize.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using MazeGame.Managers;
using General.Extensions;
using General.Util;

namespace MazeGame.Core
{
    public class RotatorMechanic : FloorPuzzleElementBaseMechanic, ILinkedMechanicInterface
    {
        private const float DEGREESROTATION = 90f;

        [SerializeField] private LayerMask _blockableLayer;

        [SerializeField] private LayerMask _doorTriggerLayer;

        [SerializeField] private LayerMask _directionTileLayer;
        
        [SerializeField] private SpriteRenderer _imgHighlight;
        [SerializeField] private List<SpriteRenderer> _increaseOrderSprites;


        private Coroutine _disableHighLightWait;
        
        public bool _clockWise { get; private set; }

        private GameObject[] _currentWalls;
        
        private Vector3[] TogglezAxis;

        /// <summary>
        /// Ray directions indexed in the same order as the slots of _currentWalls.
        /// </summary>
        private Vector2[] _directions = new[] {Vector2.up, Vector2.right, Vector2.down, Vector2.left};

        /// <summary>
        /// Fills a pair of opposite z axes, ordered by the rotation sense, so Initialize must run
        /// before Start for the order to match.
        /// </summary>
        private void Start()
        {
            TogglezAxis = new Vector3[2];
            if (_clockWise)
            {
                TogglezAxis[0] = new Vector3(0, 0, -1);
                TogglezAxis[1] = new Vector3(0, 0, 1);
                return;
            }
            TogglezAxis[0] = new Vector3(0, 0, 1);
            TogglezAxis[1] = new Vector3(0, 0, -1);
        }
        
        public void Initialize(bool clockwise, string id)
        {
            Id = id;
            _clockWise = clockwise;
        }

        public void ExecuteMechanic(bool toogleAfterShoot, float time)
        {
            Vector3 rotateDirection;

            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameRotateTileRotate,
                    1f, 0f);
            }

            // A wall still parented to another rotator floor has that floor's tween completed
            // first so it is in its final place. Then it is reparented here and turns with this
            // tile.
            GetAllBlockables();
            for (int i = 0; i < _currentWalls.Length; i++)
            {
                if (_currentWalls[i] != null)
                {
                    if (_currentWalls[i].transform.parent.tag == "RotatorFloor")
                    {
                        _currentWalls[i].transform.parent.GetComponent<RotatorMechanic>().CompleteTween();
                    }

                    _currentWalls[i].transform.SetParent(gameObject.transform);
                }
            }

            // Finishing any running rotation first makes every call add exactly 90 degrees to a
            // settled angle.
            transform.DOComplete(false);

            if (_clockWise)
            {
                rotateDirection = new Vector3(0, 0, -DEGREESROTATION);
            }
            else
            {
                rotateDirection = new Vector3(0, 0, DEGREESROTATION);
            }

            transform.DORotate(rotateDirection, .25f, RotateMode.LocalAxisAdd).OnPlay(() =>
                {
                    HasRotatableObjectOnTop(rotateDirection, 0.25f);
                })
                .OnComplete(() =>
                {
                    HasDirectionFloorConnected();
                });
        }

        /// <summary>
        /// Toggling the direction tile's object off and on runs its disable and enable handlers
        /// again after the rotation.
        /// </summary>
        private void HasDirectionFloorConnected()
        {
            RaycastHit2D hitDirection = Physics2D.Raycast(transform.position, Vector2.zero, 0.001f, _directionTileLayer);

            if (hitDirection.collider != null)
            {
                hitDirection.collider.gameObject.SetActive(false);
                hitDirection.collider.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Looks for a collider within a third of a tile of the centre and turns a move box with
        /// the same angle and duration as the floor.
        /// </summary>
        private void HasRotatableObjectOnTop(Vector3 rotateDirection, float timeToMove)
        {
            RaycastHit2D hitObject = Physics2D.Raycast(transform.position, Vector2.zero,
                levelManager.CurrentActiveLevel.Properties.TileSize/3, _blockableLayer);

            if (hitObject.collider != null)
            {
                if (hitObject.collider.tag == Tags.MoveBox.ToString())
                {
                    hitObject.collider.GetComponent<MoveBoxMechanic>().RotateMovebox(rotateDirection, timeToMove);
                }
            }
        }

        /// <summary>
        /// Keeps one object per direction: the first ray hit tagged RotatorWall or Door, unless a
        /// door trigger is also hit. Then the trigger's parent replaces it, and the last matching
        /// trigger wins.
        /// </summary>
        private void GetAllBlockables()
        {
            _currentWalls = new GameObject[4];
            for (int i = 0; i < _currentWalls.Length; i++)
            {
                RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, _directions[i],
                    levelManager.CurrentActiveLevel.Properties.TileSize, _blockableLayer);
                for (int j = 0; j < hit.Length; j++)
                {
                    if (hit[j].collider.transform.tag == Tags.RotatorWall.ToString() ||
                        hit[j].collider.transform.tag == Tags.Door.ToString())
                    {
                        _currentWalls[i] = hit[j].collider.gameObject;
                        break;
                    }
                }

                RaycastHit2D[] doorTriggerHits = Physics2D.RaycastAll(transform.position, _directions[i],
                    levelManager.CurrentActiveLevel.Properties.TileSize, _doorTriggerLayer);
                for (int j = 0; j < doorTriggerHits.Length; j++)
                {
                    if (doorTriggerHits[j].collider.transform.tag ==
                        Tags.TriggerColliderDoor.ToString())
                    {
                        _currentWalls[i] = doorTriggerHits[j].collider.transform.parent.gameObject;
                    }
                }
            }
        }


        public void CompleteTween()
        {
            transform.DOComplete(false);
        }
        
        public void SetTimer(float time)
        {
        }

        public void GoDefaultState()
        {
        }
    }
}
