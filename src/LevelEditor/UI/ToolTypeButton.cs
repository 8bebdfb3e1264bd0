/*
 * Pairs a UI button with the ToolType it stands for, both set in the inspector.
 */
using LevelEditor.Util.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI
{
    public class ToolTypeButton : MonoBehaviour
    {
        public ToolType Type;

        public UnityEngine.UI.Button GetButton;
    }
}
