/*
 * Keeps the serialized list of inventory slots and brings each slot in line with the active level.
 * NewLevelLoaded resets the slots when a level starts, and UpdateInventories refreshes them from
 * their current amounts after a level is completed. Both methods hide any slot whose IsItemInLevel
 * returns false. The base slot class always returns false there, so only subclasses that override
 * it can stay visible.
 */
using System.Collections.Generic;
using MazeGame.Core;
using MazeGame.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    /// <summary>
    /// Controller for all the inventory slots
    /// </summary>
    public class InventoryController : MonoBehaviour
    {
        [SerializeField]
        private List<InventoryPickupItem> inventoryPickUpItems;

        public List<InventoryPickupItem> InventoryPickUpItems { get { return inventoryPickUpItems; } }

        public bool ItemIsSelected { get; set; }

        /// <summary>
        /// Update the inventory items to the current new level
        /// </summary>
        public void NewLevelLoaded(ActiveLevel currentLevel)
        {
            // Each slot is activated before the check, so a slot hidden during an earlier level is
            // shown again when it belongs to this one.
            foreach (InventoryPickupItem item in inventoryPickUpItems)
            {
                item.gameObject.SetActive(true);
                if(!item.IsItemInLevel(currentLevel))
                {
                    item.gameObject.SetActive(false);
                    continue;
                }
                // A slot in this level starts empty: its count text reads 0, its button is
                // disabled and the locked visual is shown.
                item.Amount = 0;
                item.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = item.Amount.ToString();
                item.GetComponent<Button>().interactable = false;
                item.ItemLockedVisual();
                item.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Update the inventories after a level has been completed
        /// Give the player the items that were used
        /// </summary>
        public void UpdateInventories()
        {
            foreach (InventoryPickupItem item in inventoryPickUpItems)
            {
                if(item.IsItemInLevel(Manager<LevelManager>.Instance.CurrentActiveLevel))
                {
                    // Clearing the shared selection flag and deselecting every slot in the level
                    // drops any half-finished placement.
                    Manager<MenuManager>.Instance.ItemIsSelect = false;
                    item.Deselect();
                    item.UpdateText();
                    // UpdateText has just written the count. With zero or less, the else branch
                    // blanks that text and disables the button. With a positive amount, the slot
                    // is reset through ResetAction, its icon colour is restored and its button is
                    // enabled again.
                    if(item.Amount > 0)
                    {
                        item.ResetAction();
                        item.transform.GetChild(1).GetComponent<Image>().color = Color.white;
                        item.GetComponent<Button>().interactable = true;
                        item.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = item.Amount.ToString();
                    }
                    else
                    {
                        item.GetComponent<Button>().interactable = false;
                        item.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                    }
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        public void OnClickItemEvent()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.UseItem(false);
        }
    }
}
