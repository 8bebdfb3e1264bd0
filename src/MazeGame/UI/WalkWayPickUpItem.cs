/*
 * A bridge slot counts as part of a level when the current level has a bridge. While it is
 * selected, it shows a 3 by 3 grid of valid or invalid highlight tiles around the player's floor
 * tile. A drop is tested with a point raycast on the floor layer. A floor that accepts a bridge
 * gets the dragged object snapped onto it; anything else destroys the object and gives the copy
 * back. Highlights are removed when the player moves, a drag ends, a press leaves the slot
 * unselected or the action is reset.
 */
using UnityEngine;
using System.Collections.Generic;
using MazeGame.Core;
using MazeGame.Managers;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace MazeGame.UI
{
    /// <summary>
    /// Pickup item for the bridge items
    /// </summary>
    public class WalkWayPickUpItem : InventoryPickupItem, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// Layer mask that limits every floor raycast in this class.
        /// </summary>
        [SerializeField]
        private LayerMask _floorLayer;
        [SerializeField]
        private GameObject _highlightValidPrefab;
        [SerializeField]
        private GameObject _highlightInvalidPrefab;
        /// <summary>
        /// Highlight objects created by HighLightPossibilities, kept here until
        /// DisableHighLightPossibilities destroys them.
        /// </summary>
        private List<GameObject> _currentHighlightFloors = new List<GameObject>();

        public override bool IsItemInLevel(ActiveLevel curLevel)
        {
            // Reads the level manager's current level rather than the argument.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.HasBridge)
                return true;
            return false;
        }

        public override void PlaceObject(Vector2 pos)
        {
            // The base call has already lowered Amount, so both failure branches call ReturnItem
            // to add it back.
            base.PlaceObject(pos);
            // A zero direction and zero distance make this a point test at the world position
            // under the drop point.
            RaycastHit2D hitFloor = Physics2D.Raycast(new Vector2(Camera.main.ScreenToWorldPoint(pos).x, Camera.main.ScreenToWorldPoint(pos).y), Vector2.zero, 0f, _floorLayer);
            if (hitFloor.collider != null)
            {
                if (hitFloor.collider.GetComponent<FloorBaseMechanic>().DropBridgeAvaible)
                {
                    Deselect();
                    // On success, the object is centred on the floor tile's position.
                    CurrentDragObject.transform.position = hitFloor.collider.transform.position;
                    CurrentDragObject.GetComponent<WalkWayBuilderMechanic>().Instantiate(0.5f);
                }
                else
                {
                    Destroy(CurrentDragObject);
                    ReturnItem();
                }
            }
            else
            {
                Destroy(CurrentDragObject);
                ReturnItem();
            }
            DisableHighLightPossibilities();
            CurrentDragObject = null;
        }

        public void DisableHighLightPossibilities()
        {
            base.Deselect();
            Deselect();
            Manager<MenuManager>.Instance.ItemIsSelect = false;
            // Each HighLightPossibilities call adds one subscription, and each call here removes
            // one. Removing a handler that is not subscribed does nothing.
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.OnPlayerMoved -= DisableHighLightPossibilities;
            for (int i = 0; i < _currentHighlightFloors.Count; i++)
            {
                Destroy(_currentHighlightFloors[i].gameObject);
            }
            _currentHighlightFloors.Clear();
        }

        public override void ResetAction()
        {
            DisableHighLightPossibilities();
        }

        public void HighLightPossibilities()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.OnPlayerMoved += DisableHighLightPossibilities;
            Vector3 position = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.transform.position;
            FloorBaseMechanic hitCurrentFloor = null;
            RaycastHit2D hitFloorCam = Physics2D.Raycast((Vector2)position, Vector2.zero, 0.001f, _floorLayer);
            if (hitFloorCam.collider != null)
            {
                hitCurrentFloor = hitFloorCam.collider.gameObject.GetComponent<FloorBaseMechanic>();
            }
            float tileSize = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize;
            // This is the top-left cell of the grid. Example: with tile size 1 and the player's
            // floor at (4, 6), this gives (3, 7). The cells then run from x 3 to 5 and from y 7
            // down to 5, with the player's own tile in the middle.
            Vector2 posOffsetClick = new Vector2(hitCurrentFloor.transform.position.x - tileSize, hitCurrentFloor.transform.position.y + tileSize);
            GameObject currentPreviewObj = null;
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    RaycastHit2D hitFloor = Physics2D.Raycast(new Vector2(posOffsetClick.x + (x * tileSize), posOffsetClick.y - (y * tileSize)), Vector2.zero, 0.001f, _floorLayer);
                    if (hitFloor.collider != null)
                    {
                        // Only a floor that reports IsBridgePossible gets the valid highlight.
                        // Cells with no floor, or with a floor that rejects a bridge, get the
                        // invalid one.
                        if (hitFloor.collider.GetComponent<FloorBaseMechanic>().IsBridgePossible())
                        {
                            currentPreviewObj = Instantiate(_highlightValidPrefab, Manager<LevelManager>.Instance.LevelTransform);
                        }
                        else
                        {
                            currentPreviewObj = Instantiate(_highlightInvalidPrefab, Manager<LevelManager>.Instance.LevelTransform);
                        }
                    }
                    else
                    {
                        currentPreviewObj = Instantiate(_highlightInvalidPrefab, Manager<LevelManager>.Instance.LevelTransform);
                    }
                    _currentHighlightFloors.Add(currentPreviewObj);
                    currentPreviewObj.transform.localScale = new Vector3(tileSize, tileSize, tileSize);
                    currentPreviewObj.transform.position = new Vector3(posOffsetClick.x + (x * tileSize), posOffsetClick.y - (y * tileSize), 0);
                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // The base call decides the selection, and the highlights follow it.
            if(ItemSelected)
            {
                HighLightPossibilities();
            }
            else
            {
                DisableHighLightPossibilities();
            }

        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            // If the pointer-down has already drawn highlights, this adds a second set of nine.
            // DisableHighLightPossibilities removes all of them together.
            if (ItemSelected)
            {
                HighLightPossibilities();
            }
        }

        public override void ReturnToInventory()
        {
            base.ReturnToInventory();
            // Lets the dragged object handle its own return before the reference is dropped.
            if (CurrentDragObject != null)
                CurrentDragObject.GetComponent<WalkWayBuilderMechanic>().ReturnToInventory();
            CurrentDragObject = null;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            // Runs after the base has placed or returned the item.
            DisableHighLightPossibilities();
        }

        public override void Select()
        {
            base.Select();
            // The count text is black while the slot is selected and white otherwise.
            transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.black;
        }

        public override void Deselect()
        {
            base.Deselect();
            transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
        }
    }
}
