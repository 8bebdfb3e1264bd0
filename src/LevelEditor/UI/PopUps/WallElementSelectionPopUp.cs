/*
 * Sets the wall element dropdown to its last option each time the pop-up is enabled, so the
 * previous choice does not carry over.
 */
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.PopUps
{
    public class WallElementSelectionPopUp : MonoBehaviour
    {
        public TMP_Dropdown WallElementSelectionDropdown;
        
        private void OnEnable()
        {
            WallElementSelectionDropdown.value = WallElementSelectionDropdown.options.Count - 1;
        }

        private void OnDisable()
        {
            
        }
    }
}
