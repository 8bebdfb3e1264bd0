using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    /// <summary>
    /// Sits on a ScrollRect and tells where to scroll to bring an item of its content to the
    /// middle of the view.
    /// </summary>
    public class ContentSizeChanged : MonoBehaviour
    {
        /// <summary>
        /// Normalized scroll position (x horizontal, y vertical; 0 is left and bottom) at which
        /// the item's centre is in the centre of this view, clamped to 0..1. An axis on which the
        /// content fits in the view gives 0. Read it after Canvas.ForceUpdateCanvases, so the
        /// layout is current.
        /// </summary>
        public Vector2 CenterOnItem(RectTransform item)
        {
            Vector3[] view = new Vector3[4];
            Vector3[] content = new Vector3[4];
            Vector3[] target = new Vector3[4];
            // World corners run bottom-left, top-left, top-right, bottom-right.
            GetComponent<RectTransform>().GetWorldCorners(view);
            GetComponent<ScrollRect>().content.GetWorldCorners(content);
            item.GetWorldCorners(target);

            Vector2 itemCenter = (target[0] + target[2]) / 2f;
            return new Vector2(
                NormalizedPosition(itemCenter.x, content[0].x, content[2].x, view[2].x - view[0].x),
                NormalizedPosition(itemCenter.y, content[0].y, content[2].y, view[2].y - view[0].y));
        }

        /// <summary>
        /// Example: content 0..3000, view 1000 high, item at 2000: the view spans 1500..2500, its
        /// start is 1500 of a scrollable 2000, so 0.75.
        /// </summary>
        private float NormalizedPosition(float itemCenter, float contentMin, float contentMax, float viewSize)
        {
            float scrollable = (contentMax - contentMin) - viewSize;
            if (scrollable <= 0f)
            {
                return 0f;
            }

            return Mathf.Clamp01((itemCenter - viewSize / 2f - contentMin) / scrollable);
        }
    }
}
