/*
 * Initialize sets the bottom offset of the boundaries panel to the given banner height, keeping
 * its left offset unchanged.
 */
using UnityEngine;

namespace MazeGame.UI
{
    public class ScreenBase : MonoBehaviour
    {
        [SerializeField] private RectTransform _pnlBoundariesRectTransform;


        public void Initialize(float bannerHeight )
        {
            Vector2 offsetMin = _pnlBoundariesRectTransform.offsetMin;
            _pnlBoundariesRectTransform.offsetMin = new Vector2(offsetMin.x, bannerHeight);
        }
    }
}
