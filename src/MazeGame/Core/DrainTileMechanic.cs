/*
 * Groups drain floor tiles into shared DrainTileHolder networks and lights them. SetNeightBours
 * looks one tile in each of four directions for a drain joint and, behind it, another drain floor
 * tile; linked tiles share one holder, and when two holders meet, this tile's holder is merged
 * into the neighbour's. When the player enters a tile's trigger, the holder is asked to activate
 * its children. ActivateDrain and DeactivateDrain fade the tile's sprite and switch the LED set
 * chosen by DrainVersion.
 */
using DG.Tweening;
using General.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace MazeGame.Core
{
    public class DrainTileMechanic : FloorBaseMechanic
    {
        public int DrainVersion { get; set; }
        public DrainTileHolder DrainHolder { get; set; }

        [SerializeField]
        private LayerMask _drainJointLayer;

        [SerializeField]
        private List<GameObject> _ledsVersion0;

        [SerializeField]
        private List<GameObject> _ledsVersion1;

        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// _versions[i] is the LED set for DrainVersion i; only two sets are added, so DrainVersion
        /// must be 0 or 1.
        /// </summary>
        private List<List<GameObject>> _versions;

        private void Start()
        {
            base.Start();
            // The sprite is taken from the first child of the first child, so the prefab hierarchy
            // must keep that order.
            _spriteRenderer = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
            _versions = new List<List<GameObject>>();
            _versions.Add(_ledsVersion0);
            _versions.Add(_ledsVersion1);
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.tag == Tags.Player.ToString())
            {
                // Relies on DrainHolder having been set, as SetNeightBours does.
                DrainHolder.ActivateChildren();
            }
        }

        public void ActivateDrain()
        {
            // Full opacity in 0.1 s when active; DeactivateDrain fades back to half opacity over
            // 0.3 s.
            _spriteRenderer.DOFade(1, 0.1f);
           
            foreach (GameObject led in _versions[DrainVersion])
            {
                led.GetComponent<LedLightMechanic>().EnableLight();
            }
        }
        public void DeactivateDrain()
        {
            _spriteRenderer.DOFade(0.5f, 0.3f);
            foreach (GameObject led in _versions[DrainVersion])
            {
                led.GetComponent<LedLightMechanic>().DisableLight();
            }
        }
        public void SetNeightBours(float tileSize)
        {
            // The tile's own collider is off during the casts, so the floor cast that starts at
            // this tile's position does not report this tile.
            GetComponent<BoxCollider2D>().enabled = false;
            // A tile that is not yet in a network starts its own.
            if (DrainHolder == null)
            {
                DrainHolder = new DrainTileHolder();
                DrainHolder.DrainTiles.Add(this);
            }


            for (int index = 0; index < _directions.Length; index++)
            {
                // Tiles are only linked through a drain joint within one tile in that direction;
                // the joint's collider is turned off and not turned back on here.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, _directions[index], tileSize, _drainJointLayer);
                if (hit.collider != null)
                {
                    hit.collider.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                    DrainHolder.DrainJoints.Add(hit.collider.GetComponent<JointDrainMechanic>());

                    // Same direction and distance on the floor layer finds the tile behind the
                    // joint.
                    RaycastHit2D hitTile = Physics2D.Raycast(transform.position, _directions[index], tileSize, _floorLayer);
                    if (hitTile.collider != null)
                    {
                        if (hitTile.collider.tag == Tags.DrainFloor.ToString())
                        {
                            DrainTileMechanic drainTile = hitTile.collider.GetComponent<DrainTileMechanic>();
                            // A neighbour without a network joins this one.
                            if (drainTile.DrainHolder == null)
                            {
                                drainTile.DrainHolder = DrainHolder;
                                DrainHolder.DrainTiles.Add(drainTile);
                            }
                            else if (drainTile.DrainHolder != DrainHolder)
                            {
                                // Where the neighbour has a different network, this network's
                                // joints and tiles are copied into the neighbour's. Each tile is
                                // repointed, this one included, so the later directions in this
                                // loop add to the merged network.
                                foreach (JointDrainMechanic joint in DrainHolder.DrainJoints)
                                {
                                    drainTile.DrainHolder.DrainJoints.Add(joint);
                                }
                                foreach (DrainTileMechanic tile in DrainHolder.DrainTiles)
                                {
                                    drainTile.DrainHolder.DrainTiles.Add(tile);
                                    tile.DrainHolder = drainTile.DrainHolder;
                                }
                            }

                           

                        }
                    }
                }
            }
            // Collider restored so the player's trigger works again.
            GetComponent<BoxCollider2D>().enabled = true;
        }
        /// <summary>
        /// The four grid neighbours, in the order up, right, down, left.
        /// </summary>
        private Vector2[] _directions = new Vector2[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };

    }
}
