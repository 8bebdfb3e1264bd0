/*
 * Pairs a UI toggle with the TargetType it stands for, both set in the inspector.
 */
using LevelEditor.Util.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor.UI
{
    public class TargetTypeToggle : MonoBehaviour
    {
        public TargetType Target;

        public Toggle GetToggle;
    }
}
