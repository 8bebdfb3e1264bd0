namespace MazeGame.Core
{
    using UnityEngine;
    using MazeGame.Managers;
    using MazeGame.Util;
    using DG.Tweening;
    using System.Collections.Generic;
    using MazeGame.UI;
    using System.Collections;
    using Extensions = MazeGame.Util.Extensions;

    /// <summary>
    /// Handles the Dynamic Joint logic.
    /// </summary>
    public class WalkWayBuilderMechanic : MonoBehaviour
    {
        #region Private Variables

        private float _timeForMoving;
        [SerializeField] private GameObject _walkOverPrefab;
        private Vector2[] _directions = new Vector2[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
        private bool _gamePaused = false;
        [SerializeField] private LayerMask _blockableLayer;
        [SerializeField] private LayerMask _floorLayer;
        private bool _wasBuildSuccesful = false;
        #endregion

        #region Public Methods
        /// <summary>
        /// This method sorts the joint that gets spawned at the start of the game.
        /// This method activates the blockable item.
        /// </summary>
        /// <param name="_timeMoving">The time to wait before the walk overs are built.</param>
        public void Instantiate(float _timeMoving)
        {
            // Raises the sprite to sorting order 24 so the placed item draws above the floor and
            // walls.
            this.GetComponent<SpriteRenderer>().sortingOrder = 24;
            this._timeForMoving = _timeMoving;

            this.StartCoroutine(WaitForStart());
        }
        #endregion

        #region Private Methods
        private IEnumerator WaitForStart()
        {
            // Building waits the given number of seconds, so a value of zero builds on the next
            // frame.
            yield return new WaitForSeconds(this._timeForMoving);

            BuildWalkOvers();
        }

        /// <summary>
        /// This method builds a Walk Over on the position of this item and connects to joints if those are there.
        /// </summary>
        private void BuildWalkOvers()
        {
            // A build that already succeeded skips the direction checks and only consumes the item
            // again.
            if (!this._wasBuildSuccesful)
            {
                for (int i = 0; i < this._directions.Length; i++)
                {
                    bool _directionValid = true;

                    //First start with checking the floor if there is a floor to build onto
                    RaycastHit2D[] _hitsFloor = Physics2D.RaycastAll(new Vector2(this.transform.position.x, this.transform.position.y), this._directions[i], Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize, (int)this._floorLayer);
                    // RaycastAll also returns the floor under this item, so one hit or fewer means
                    // there is no tile one step further in this direction.
                    if (_hitsFloor.Length <= 1)
                    {
                        _directionValid = false;
                    }

                    //Check if the floor that is hit is destroyed and if it has a floor breakables Component.
                    if (_hitsFloor.Length > 1 && _hitsFloor[1].collider.gameObject.GetComponent<FloorBreakableMechanic>() != null && _hitsFloor[1].collider.gameObject.GetComponent<FloorBreakableMechanic>().IsDestroyed)
                    {
                        _directionValid = false;
                    }

                    if (_directionValid)
                    {
                        // The ray reaches exactly one tile, so only a joint on the neighbouring
                        // tile can be bridged.
                        RaycastHit2D[] _hits = Physics2D.RaycastAll(new Vector2(this.transform.position.x, this.transform.position.y), this._directions[i], Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize, (int)this._blockableLayer);

                        //Have hit only one joint
                        if (_hits.Length == 1 && _hits[0].collider.gameObject.CompareTag(General.Extensions.Tags.Joint.ToString()))
                        {
                            // The flag is not reset, so every valid direction builds a walkway,
                            // not just the first one found.
                            this._wasBuildSuccesful = true;
                            BuildWalkOver(_hits[0].collider.gameObject, this._directions[i]);
                        }
                        //Have hit 2 objects
                        else
                        {
                            // Two hits happen when a joint shares the tile with a wall, and a
                            // walkway is built only if that wall is a rotator or a move box.
                            if (_hits.Length == 2)
                            {
                                //if one of the items is a joint, building is valid
                                if (_hits[0].collider.gameObject.CompareTag(General.Extensions.Tags.Joint.ToString()) || _hits[1].collider.gameObject.CompareTag(General.Extensions.Tags.Joint.ToString()))
                                {
                                    //But the Wall has to be a Rotator or Pushable block
                                    if (_hits[0].collider.gameObject.CompareTag(General.Extensions.Tags.RotatorWall.ToString()) || _hits[1].collider.gameObject.CompareTag(General.Extensions.Tags.RotatorWall.ToString()) || _hits[0].collider.gameObject.CompareTag(General.Extensions.Tags.MoveBox.ToString()) || _hits[1].collider.gameObject.CompareTag(General.Extensions.Tags.MoveBox.ToString()))
                                    {
                                        this._wasBuildSuccesful = true;
                                        // Whichever hit is the joint is passed as the joint.
                                        BuildWalkOver(_hits[0].collider.gameObject.CompareTag(General.Extensions.Tags.Joint.ToString()) ? _hits[0].collider.gameObject : _hits[1].collider.gameObject, this._directions[i]);
                                    }
                                }
                            }
                        }
                    }
                }

                // With no valid direction the item goes back to the inventory instead of being
                // consumed.
                if (!this._wasBuildSuccesful)
                {
                    CancelWalkOver();
                    return;
                }

                PlayerMechanic _playerMechanic = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.GetComponent<PlayerMechanic>();
                // New walkways change where the player may move, so the player's valid and
                // auto-move directions are recomputed.
                _playerMechanic.SetInvalidDirections();
                _playerMechanic.SetInvalidAutoDirections(_playerMechanic.transform.position);

                // The item is always taken from the first inventory slot.
                Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].ItemUsed();

                // The deploy sound plays only when no popup is open.
                if (Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
                {
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameBridgeDeploy, 1f, 0f);
                }

                ItemUsed();

                return;
            }


            // This path runs when a build already succeeded, and consumes the item without playing
            // the sound.
            PlayerMechanic _playerMechanicAlt = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.GetComponent<PlayerMechanic>();
            _playerMechanicAlt.SetInvalidDirections();
            _playerMechanicAlt.SetInvalidAutoDirections(_playerMechanicAlt.transform.position);

            Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].ItemUsed();
            ItemUsed();
        }

        /// <summary>
        /// This builds a valid walk over in the given direction from this item forware to the joint.
        /// </summary>
        /// <param name="_joint">REFERENCE to the joint, where is build on.</param>
        /// <param name="_direction">Sets the rotation of the walk over to connect on the joint.</param>
        private void BuildWalkOver(GameObject _joint, Vector2 _direction)
        {
            //Turn of the collider of the joint so that the player can walk over.
            _joint.GetComponent<BoxCollider2D>().enabled = false;

            //Create the prefab in the unity wold and move it to the grid and level hierarchy.
            GameObject _walkOverSpawned = Instantiate(this._walkOverPrefab);

            //Aligns it self with the joint opposite direction
            _walkOverSpawned.transform.position = this.transform.position;
            // The walkway is placed at the item's world position first and then parented to the
            // level transform.
            _walkOverSpawned.transform.parent = Manager<LevelManager>.Instance.LevelTransform;
            _walkOverSpawned.transform.localScale = this.transform.localScale;

            // Up and down walkways are turned 90 degrees, while left and right keep the prefab's
            // rotation.
            if (_direction == this._directions[0] || _direction == this._directions[2])
            {
                _walkOverSpawned.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }

            //Then move it to that position visually
            _walkOverSpawned.transform.DOMove(_joint.transform.position, 0.5f);
        }

        /// <summary>
        /// This method is called when the dynamic joint is used.
        /// It will fade out and destroy it self.
        /// </summary>
        private void ItemUsed()
        {
            // The item fades to 0.1 alpha over 2 seconds and is then destroyed.
            this.GetComponent<SpriteRenderer>().DOFade(0.1f, 2f).OnComplete(() => { Destroy(this.gameObject); });
        }

        private void OnDisable()
        {
            // This passes a new iterator instead of the running one.
            StopCoroutine(WaitForStart());
            this._gamePaused = true;
        }

        private void OnEnable()
        {
            // Re-enabling starts the wait again from the beginning, so a pause resets the
            // remaining delay.
            if (this._gamePaused)
            {
                this._gamePaused = false;
                this.StartCoroutine(WaitForStart());
            }
        }

        /// <summary>
        /// This method moves the item back to the inventory.
        /// It will also set the inventory spots to filled.
        /// </summary>
        public void ReturnToInventory()
        {
            Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].ReturnItem();
            Vector3 _inventorySpot = Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().InventoryPickUpItems[0].gameObject.transform.position;
            // The inventory slot is a UI element, so its position is turned into a world point for
            // the tween.
            Vector3 _positionWorldSpace = Camera.main.ScreenToWorldPoint(_inventorySpot);

            //Moves to the inventory spot with a simple vector 3 move.
            this.transform.DOMove(_positionWorldSpace, 0.2f).OnComplete(() => { Destroy(this.gameObject); });
        }
        /// <summary>
        /// Makes it possible to store the blockable again.
        /// </summary>
        public void CancelWalkOver()
        {
            ReturnToInventory();
        }
        #endregion
    }
}
