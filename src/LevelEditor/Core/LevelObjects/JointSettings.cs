/*
 * Unity component for one joint on the editor grid: it stores the joint's type, alignment and grid
 * cell, builds a text id from them, and shows or hides its sprite to match the type. Initialize
 * has to run after Awake, because both it and the type switch use the cached renderer. Delete and
 * Respawn work only through the renderer's visibility.
 */
using UnityEngine;

using LevelEditor.Managers;
using General.Extensions;

namespace LevelEditor.Core.LevelObjects
{
    public class JointSettings : WallSettings
    {
        // // // Private properties // // //
        SpriteRenderer spriteRenderer;

        // // // Public properties // // //
        public JointType Type { get; set; }
        public JointAlignment Alignment { get; set; }
        public int Column { get; set; }
        public int Row { get; set; }

        // // // Built-in methods // // //
        void Awake()
        {
            // Caches the renderer. Initialize, Respawn and SetType all use it, so calling them
            // before Awake would throw a null reference.
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // // // Public methods // // //
        public void Initialize(JointType type, JointAlignment alignment, int column, int row)
        {
            Type = type;
            Alignment = alignment;
            Column = column;
            Row = row;

            // Example: column 3, row 12, alignment 1 gives "J03121". The GameObject is then
            // renamed to match.
            Id = GenerateId(column, row, (int)alignment);
            name = Id;

            // Light grey tint at full opacity.
            spriteRenderer.color = new Color(0.8f, 0.8f, 0.8f, 1);
        }

        string GenerateId(int column, int row, int alignment)
        {
            string _column = "";
            string _row = "";

            // Values below 10 get a leading zero. Values of 10 or more are written as they are.
            if (column < 10)
            {
                _column = string.Format("0{0}", column);
            }
            else
            {
                _column = column.ToString();
            }
            if (row < 10)
            {
                _row = string.Format("0{0}", row);
            }
            else
            {
                _row = row.ToString();
            }

            // The alignment goes in as its integer enum value, with no padding.
            return string.Format("J{0}{1}{2}", _column, _row, alignment);
        }

        public void Respawn()
        {
            // Only turns the sprite back on. Type and sprite stay unchanged, so a River or None
            // joint shown this way still reports that type.
            spriteRenderer.enabled = true;
        }

        public void Delete()
        {
            // Deleting sets the joint to River, which hides it. The object itself is kept.
            SetType(JointType.River);
        }

        public void SetType(JointType newType)
        {
            switch (newType)
            {
                case JointType.Bridge:
                    Type = newType;

                    spriteRenderer.enabled = true;
                    spriteRenderer.sprite = ResourcesManager.Instance.JointNormal;
                    spriteRenderer.sortingOrder = 5;
                    break;

                case JointType.River:
                    Type = newType;
                    spriteRenderer.enabled = false;
                    break;

                case JointType.Ice:
                    Type = newType;
                    spriteRenderer.enabled = true;
                    spriteRenderer.sprite = ResourcesManager.Instance.JointIce;
                    spriteRenderer.sortingOrder = 5;
                    break;

                // Break is never stored as the type. It resets the joint to a normal Bridge.
                case JointType.Break:
                    Type = JointType.Bridge;
                    spriteRenderer.enabled = true;
                    spriteRenderer.sprite = ResourcesManager.Instance.JointNormal;
                    spriteRenderer.sortingOrder = 5;
                    break;

                case JointType.Drain:
                    Type = newType;
                    spriteRenderer.enabled = true;
                    spriteRenderer.sprite = ResourcesManager.Instance.JointDrain;
                    // Drain is drawn at sort order 16, above the order 5 used for the other
                    // visible types.
                    spriteRenderer.sortingOrder = 16;
                    break;

                case JointType.None:
                    Type = newType;
                    spriteRenderer.enabled = false;
                    break;

                // Any type not listed leaves both the type and the renderer unchanged.
                default: break;
            }
        }

    }
}
