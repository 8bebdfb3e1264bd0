/*
 * Moves the bottom edge of the boundaries panel to the banner height through offsetMin.y, keeping
 * its left offset x.
 */
using UnityEngine;

namespace MazeGame.UI
{
    public class ColorPickerPopUp : MonoBehaviour
    {
        [SerializeField] private RectTransform _pnlBoundariesRectTransform;

        public void Initialize(float bannerHeight)
        {
            Vector2 offsetMin = _pnlBoundariesRectTransform.offsetMin;
            _pnlBoundariesRectTransform.offsetMin = new Vector2(offsetMin.x, bannerHeight);
        }
    }
}
