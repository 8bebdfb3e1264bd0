/*
 * A floor that can fall away. DeleteFloor raises FloorIsBeingDestroyedEvent and stops if a move
 * box stands on the tile. Otherwise it marks the floor destroyed, removes or fades the walls and
 * walk-over pieces beside it in all four directions, and shrinks the tile while Update spins it.
 * When the shrink finishes, the sprite is cleared and the scale restored, so the object stays in
 * the scene but can no longer be seen. IsDestroyed is what the base class bridge checks read.
 */
using System.Collections.Generic;
using UnityEngine;
using General.Extensions;
using MazeGame.Managers;
using DG.Tweening;

namespace MazeGame.Core
{
    public class FloorBreakableMechanic : FloorBaseMechanic
    {
        public delegate void FloorIsBeingDestroyed();

        /// <summary>
        /// Raised at the start of every DeleteFloor call, including calls that a move box then
        /// cancels.
        /// </summary>
        public event FloorIsBeingDestroyed FloorIsBeingDestroyedEvent;

        [SerializeField]
        private LayerMask _breakableLayer;
        [SerializeField]
        private LayerMask _walkOverLayer;
        [SerializeField]
        private LayerMask _moveBoxLayer;

        // list
        private List<SpriteRenderer> connectedWallsSprites = new List<SpriteRenderer>();
        public bool IsDestroyed { get; set; }
        // begin direction vector2
        private Vector2[] _directions = new Vector2[] {new Vector2(1, 0), new Vector2(-1, 0),
            new Vector2(0, 1),new Vector2(0, -1) };
        /// <summary>
        /// True from DeleteFloor until the shrink tween completes, and drives the spin in Update.
        /// </summary>
        bool _isFalling = false;
        Vector3 _startScale;
        private void Awake()
        {
            // Calls the base Awake explicitly so _levelManager is still set. The scale is captured
            // before any shrink so the completion callback can restore it.
            base.Awake();
            _startScale = transform.localScale;
        }

        private bool IsThereAMoveBoxOnMe()
        {
            // Tiny point query at the centre. This floor is one of the hits, so only more than one
            // hit can include a box.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, Vector2.zero, 0.1f);
            if (hit.Length > 1)
            {
                for (int i = 0; i < hit.Length; i++)
                {
                    if (hit[i].collider.tag == Tags.MoveBox.ToString())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        // call to fall down the floor
        public void DeleteFloor()
        {
            if (FloorIsBeingDestroyedEvent != null)
            {
                FloorIsBeingDestroyedEvent();
            }

            // With a move box on the tile the floor stays whole: IsDestroyed stays false and no
            // wall or sprite is touched.
            if (IsThereAMoveBoxOnMe())
            {
                return;
            }
            IsDestroyed = true;
            if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameBreakFloor);
            }
            _isFalling = true;
            // Each direction runs three rays: breakables at half a tile, blockables at 0.4 of a
            // tile, and walk-over pieces at half a tile. With a tile size of 1, for example,
            // blockables within 0.4 units are destroyed.
            for (int i = 0; i < _directions.Length; i++)
            {
                // get breakable
                RaycastHit2D hitBreakable = Physics2D.Raycast(transform.position,
                    _directions[i], Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize * 0.5f,
                        _breakableLayer);
                // get blockable walls
                RaycastHit2D[] hitBlockable = Physics2D.RaycastAll(transform.position,
                    _directions[i], Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize * 0.4f,
                                _blockableLayer);
                if (hitBlockable.Length != 0)
                {
                    for (int x = 0; x < hitBlockable.Length; x++)
                    {
                        Destroy(hitBlockable[x].collider.gameObject);
                    }
                }
                // delete
                if (hitBreakable.collider != null)
                {

                    if (hitBreakable.collider.tag == Tags.WalkOver.ToString())
                    {
                        // Removes only the collider component. Destroy is deferred to the end of
                        // the frame, so the gameObject reached through it on the next lines is
                        // still valid.
                        Destroy(hitBreakable.collider);
                    }
                    // The wall moves to the Blockable layer and fades out over 0.2 seconds, and
                    // its sprite is recorded for cleanup.
                    hitBreakable.collider.gameObject.layer = LayerMask.NameToLayer(Layermasks.Blockable.ToString());
                    connectedWallsSprites.Add(hitBreakable.collider.gameObject.GetComponent<SpriteRenderer>());
                    hitBreakable.collider.gameObject.GetComponent<SpriteRenderer>().DOFade(0, 0.2f);
                }

                RaycastHit2D hitWalkOver = Physics2D.Raycast(transform.position,
                    _directions[i], Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize * 0.5f,
                        _walkOverLayer);
                if (hitWalkOver.collider != null)
                {
                    // Replaces the walk-over piece with a blockable joint. Its running tweens are
                    // killed before it scales to zero over 0.3 seconds and is destroyed.
                    hitWalkOver.collider.GetComponent<WalkOverMechanic>().SpawnNewBlockableJoint();
                    hitWalkOver.transform.DOKill();
                    hitWalkOver.transform.DOScale(0, 0.3f).OnComplete(() =>
                    {
                        Destroy(hitWalkOver.collider.gameObject);
                    });
                }
            }
            // strolling towards the abyss
            transform.DOScale(0.1f, 1f).OnComplete(() =>
            {
                _isFalling = false;
                gameObject.GetComponent<SpriteRenderer>().sprite = null;
                transform.localScale = _startScale;
            });
        }
        void OnDestroy()
        {
            foreach (SpriteRenderer s in connectedWallsSprites)
            {
                s.DOKill();
            }
            transform.DOKill();
        }
        void Update()
        {
            if (_isFalling)
            {
                // Adds 15 degrees every frame, so the spin speed follows the frame rate.
                transform.Rotate(0, 0, 15);
            }
        }
    }
}
