/*
 * A single inventory slot holds a count of one placeable item and lets the player put copies of it
 * into the level. The player can select the slot and then click in the playground, or drag from a
 * slot that is already selected. Placing creates an instance of PrefabPickUpItem under the level
 * transform, scaled to the tile size, and lowers Amount through PlaceObject.
 * MenuManager.ItemIsSelect is the shared flag that some slot is selected, and the selection and
 * placement paths set and clear it alongside this slot's own ItemSelected. Subclasses supply
 * IsItemInLevel, the result of a placement and any extra reset work.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MazeGame.Managers;
using MazeGame.Core;
using MazeGame.Util;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    /// <summary>
    /// Child 0 of the slot is the locked visual and child 1 is the icon Image whose colour is reset
    /// to white. Child 2 holds the count text as its first child.
    /// </summary>
    public class InventoryPickupItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// Object switched on while this slot is selected.
        /// </summary>
        [SerializeField]
        private GameObject _selection;
        public GameObject PrefabPickUpItem;
        public Color ActiveColor;
        /// <summary>
        /// Set by the pointer-down that selects the slot, so that Update ignores the mouse release
        /// of that same click.
        /// </summary>
        private bool _justSelected = false;
        public bool ItemSelected { get; set; }
        public bool ItemInLevel { get; set; }
        public int Amount { get; set; }

        public GameObject CurrentDragObject { get; set; }

        private void Start()
        {
            UpdateText();
        }

        private void Update()
        {
            if (Manager<MenuManager>.Instance.ItemIsSelect && ItemSelected)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // Skips the release that belongs to the selecting click; only the next release
                    // places the item or cancels.
                    if(_justSelected)
                    {
                        _justSelected = false;
                        return;
                    }
                    transform.GetChild(1).GetComponent<Image>().color = Color.white;
                    // Only the y coordinate is checked against the playground bounds. Inside them,
                    // the item is spawned at the mouse and placed. Outside them, the action is
                    // reset and the selection dropped without changing Amount.
                    if(PointerInBounds(Input.mousePosition))
                    {
                        CurrentDragObject = Instantiate(PrefabPickUpItem, Input.mousePosition, Quaternion.identity, Manager<LevelManager>.Instance.LevelTransform);
                        CurrentDragObject.transform.localScale = new Vector2(Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize, Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize);
                        PlaceObject(Input.mousePosition);
                        Manager<MenuManager>.Instance.ItemIsSelect = false;
                        Deselect();
                        UpdateText();
                    }
                    else
                    {
                        ResetAction();
                        Manager<MenuManager>.Instance.ItemIsSelect = false;
                        Deselect();
                    }
                }
            }
        }

        #region abstractMethods
        /// <summary>
        /// Base slots are never part of a level; subclasses override this.
        /// </summary>
        public virtual bool IsItemInLevel(ActiveLevel curLevel) { return false; }

        /// <summary>
        /// Call when the item should be collected by the player
        /// </summary>
        /// <param name="_amount">Amount that needs to be added on the current amount</param>
        public virtual void PickUpItem(int _amount)
        {
            // Example: with Amount 0, PickUpItem(2) enables the button and sets Amount to 2.
            // UpdateText then shows the picked-up visual with the text 2.
            if (Amount <= 0)
                GetComponent<Button>().interactable = true;
            Amount += _amount;
            UpdateText();
        }

        /// <summary>
        /// Deselect this item
        /// </summary>
        public virtual void Deselect()
        {
            ItemSelected = false;
            _selection.SetActive(false);
        }

        /// <summary>
        /// Select this item
        /// </summary>
        public virtual void Select()
        {
            ItemSelected = true;
            _selection.SetActive(true);
        }

        /// <summary>
        /// give the player his item back
        /// </summary>
        public void ReturnItem()
        {
            Manager<MenuManager>.Instance.ItemIsSelect = false;
            Deselect();
            Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().UpdateInventoryPickupItems();
            // Adds back the copy that PlaceObject removed. Amount 1 goes to 0 on a failed
            // placement and returns to 1 here, with the button enabled again.
            Amount += 1;
            GetComponent<Button>().interactable = true;
            UpdateText();
        }

        /// <summary>
        /// Update the text for this item
        /// </summary>
        public void UpdateText()
        {
            // Only exactly zero shows the locked visual, and a negative amount gets the picked-up
            // visual. The count text is written in both cases, even while its holder is hidden.
            if (Amount == 0)
            {
                ItemLockedVisual();
            }
            else
            {
                ItemPickedUpVisual();
            }
            transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Amount.ToString();
        }

        /// <summary>
        /// Call when the player has used an item
        /// </summary>
        public void ItemUsed()
        {
            // Changes only the visual; Amount is left as it is.
            if (Amount <= 0)
            {
                ItemLockedVisual();
            }
        }

        /// <summary>
        /// Show when an item is locked
        /// </summary>
        public void ItemLockedVisual()
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
        }

        /// <summary>
        /// Show when an item has been picked up
        /// </summary>
        public void ItemPickedUpVisual()
        {
            // Child 0 is not switched off here, so the locked visual stays active.
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).gameObject.SetActive(true);
        }

        /// <summary>
        /// What should happen if the current action has been canceled
        /// </summary>
        public virtual void CancelAction()
        {
            Manager<MenuManager>.Instance.ItemIsSelect = false;
            Deselect();
            Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().UpdateInventoryPickupItems();
            transform.GetChild(1).GetComponent<Image>().color = Color.white;
        }

        /// <summary>
        /// What should happen if the level has been exited
        /// </summary>
        public virtual void ResetAction()
        {

        }
        #endregion

        #region UnityPointerEvents

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // A drag spawns an object only when the slot is already selected and has stock.
            // Otherwise CurrentDragObject is cleared, so OnDrag and OnEndDrag leave it alone.
            if (Amount > 0 && ItemSelected)
            {
                Manager<MenuManager>.Instance.ItemIsSelect = true;
                CurrentDragObject = Instantiate(PrefabPickUpItem, Input.mousePosition, Quaternion.identity, Manager<LevelManager>.Instance.LevelTransform);
                CurrentDragObject.transform.localScale = new Vector2(Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize, Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize);
            }
            else
            {
                CurrentDragObject = null;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // The screen point is converted to world space on each drag event. Assigning the
            // Vector2 puts the object at z 0.
            if (CurrentDragObject != null)
                CurrentDragObject.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // The shared flag is cleared at every drag end, whether or not anything was dragged.
            Manager<MenuManager>.Instance.ItemIsSelect = false;
            if(CurrentDragObject != null)
                CheckItemInBounds(Input.mousePosition);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Presses are ignored while the player is moving.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.IsMoving)
                return;
            // This slot takes the selection when it has stock, no slot is selected anywhere and
            // this slot is not selected.
            if (Amount > 0 && !Manager<MenuManager>.Instance.ItemIsSelect && !ItemSelected)
            {
                Manager<MenuManager>.Instance.ItemIsSelect = true;
                Select();
            }
            else if (ItemSelected)
            {
                // Pressing a slot that is already selected toggles it off.
                Manager<MenuManager>.Instance.ItemIsSelect = false;
                Deselect();
                Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().UpdateInventoryPickupItems();
                UpdateText();
            }
            else
            {
                // Reached when this slot has no stock or when another slot holds the selection.
                // With stock, it calls the in-game screen's UpdateInventoryPickupItems and then
                // takes the selection itself.
                if (Amount > 0)
                {
                    Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().UpdateInventoryPickupItems();
                    Manager<MenuManager>.Instance.ItemIsSelect = true;
                    Select();
                }
                UpdateText();
            }
            if (ItemSelected)
            {
                _justSelected = true;
            }
        }
        #endregion

        /// <summary>
        /// Call when the item that is placed is returned to the inventory
        /// </summary>
        public virtual void ReturnToInventory()
        {
            transform.GetChild(1).GetComponent<Image>().color = Color.white;
        }

        private bool PointerInBounds(Vector2 pos)
        {
            // Example: with Bottom 200 and Top 1600, y 150 or 1700 is outside and y 800 is inside,
            // whatever x is.
            if ((pos.y < Manager<LayoutManager>.Instance.PlaygroundBounds.Bottom || pos.y > Manager<LayoutManager>.Instance.PlaygroundBounds.Top))
            {
                return false;
            }
            return true;
        }

        public void CheckItemInBounds(Vector2 pos)
        {
            // Outside the bounds, Amount still drops by one before ReturnToInventory. Inside them,
            // PlaceObject handles the count.
            if ((pos.y < Manager<LayoutManager>.Instance.PlaygroundBounds.Bottom || pos.y > Manager<LayoutManager>.Instance.PlaygroundBounds.Top))
            {
                Amount -= 1;
                ReturnToInventory();
            }
            else
            {
                PlaceObject(pos);
            }
        }

        public virtual void PlaceObject(Vector2 pos)
        {
            transform.GetChild(1).GetComponent<Image>().color = Color.white;
            // Example: Amount 1 becomes 0, UpdateText shows the locked visual and the button is
            // disabled.
            Amount -= 1;
            UpdateText();

            if (Amount <= 0)
                GetComponent<Button>().interactable = false;
        }
    }
}
