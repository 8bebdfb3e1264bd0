/*
 * Keeps the toolbar's tool buttons and target toggles in step with LevelCreationManager. A click
 * or a keyboard shortcut selects a tool button. Each selection recolours every button so only the
 * chosen one looks selected, then passes that button's type to SetToolType. Turning a target
 * toggle on passes its target to SetTarget, and Initialize selects the first toggle and the first
 * tool.
 */
using UnityEngine;
using UnityEngine.UI;
using LevelEditor.Managers;

namespace LevelEditor.UI.Panels
{
    using Button = UnityEngine.UI.Button;
    public class ToolBarPanel : MonoBehaviour
    {
        public TargetTypeToggle[] TargetToggles;
        public ToggleGroup toggleGroup;
        public ToolTypeButton[] TypeButtons;
        public Color ButtonDeselected, ButtonSelected;

        private void Awake()
        {
        }

        public void Initialize()
        {
            TargetToggles[0].GetToggle.isOn = true;
            ActivateTypeButton(TypeButtons[0]);
        }

        private void Update()
        {
            // Q through T pick tool buttons 0 to 4, so TypeButtons needs at least five entries.
            // The else-if chain handles only one key per frame.
            if (Input.GetKeyDown(KeyCode.Q))
                ActivateTypeButton(TypeButtons[0]);
            else if (Input.GetKeyDown(KeyCode.W))
                ActivateTypeButton(TypeButtons[1]);
            else if (Input.GetKeyDown(KeyCode.E))
                ActivateTypeButton(TypeButtons[2]);
            else if (Input.GetKeyDown(KeyCode.R))
                ActivateTypeButton(TypeButtons[3]);
            else if (Input.GetKeyDown(KeyCode.T))
                ActivateTypeButton(TypeButtons[4]);

            // A, S and D turn on target toggles 0 to 2, so TargetToggles needs at least three
            // entries.
            if (Input.GetKeyDown(KeyCode.A))
                TargetToggles[0].GetToggle.isOn = true;
            else if (Input.GetKeyDown(KeyCode.S))
                TargetToggles[1].GetToggle.isOn = true;
            else if (Input.GetKeyDown(KeyCode.D))
                TargetToggles[2].GetToggle.isOn = true;
        }

        public void ActivateTargetToggle(TargetTypeToggle toggle)
        {
            // A call for a toggle that is off does nothing, so only the toggle turning on sets the
            // target.
            if (toggle.GetToggle.isOn)
            {
                Manager<LevelCreationManager>.Instance.SetTarget(toggle.Target);
            }
        }

        public void ActivateTypeButton(ToolTypeButton button)
        {
            for (int i = 0; i < TypeButtons.Length; i++)
            {
                // Buttons are matched by their underlying Button component rather than by the
                // wrapper object.
                if (button.GetButton == TypeButtons[i].GetButton)
                {
                    SetButton(TypeButtons[i].GetButton, true);
                }
                else
                {
                    SetButton(TypeButtons[i].GetButton, false);
                }
            }

            Manager<LevelCreationManager>.Instance.SetToolType(button.Type);
        }

        /// <summary>
        /// Selects a button by its position in the array, so index must lie within TypeButtons.
        /// </summary>
        public void ActivateTypeButton(int index)
        {
            for (int i = 0; i < TypeButtons.Length; i++)
            {
                if (i == index)
                {
                    SetButton(TypeButtons[i].GetButton, true);
                }
                else
                {
                    SetButton(TypeButtons[i].GetButton, false);
                }
            }

            Manager<LevelCreationManager>.Instance.SetToolType(TypeButtons[index].Type);
        }

        private void SetButton(Button button, bool isSelected)
        {
            // ColorBlock is a struct, so the edited copy has to be assigned back to the button
            // below.
            ColorBlock colors = button.colors;

            if (isSelected)
            {
                colors.normalColor = ButtonSelected;
                colors.highlightedColor = ButtonSelected;
            }
            else
            {
                colors.normalColor = ButtonDeselected;
                colors.highlightedColor = ButtonDeselected;
            }

            button.colors = colors;
        }

        private void SetToggle(Toggle toggle, bool isOn)
        {
            toggle.isOn = isOn;
        }
    }
}
