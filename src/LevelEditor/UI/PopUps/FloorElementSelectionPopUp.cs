/*
 * Sets the floor element dropdown to its last option each time the pop-up is enabled, so the
 * previous choice does not carry over.
 */
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.PopUps
{
    public class FloorElementSelectionPopUp : MonoBehaviour
    {
        public TMP_Dropdown FloorElementSelectionDropdown;
        
        private void OnEnable()
        {
            FloorElementSelectionDropdown.value = FloorElementSelectionDropdown.options.Count - 1;
        }

        private void OnDisable()
        {
            
        }
    }
}
