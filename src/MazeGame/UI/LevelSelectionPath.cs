/*
 * Draws the connection between two level-selection items as a dotted placeholder and a solid line
 * revealed by growing a RectMask2D. EnableOnlyDottedPath and EnableOnlyLinePath switch between the
 * two finished states. Each AnimateLinePathMask overload grows the mask height by the vertical
 * distance to its target. When the reveal completes, it unlocks a level button or readies a chest,
 * and it switches to the full unmasked line when the target sits on another track.
 */
using UnityEngine;
using UnityEngine.UI;
using General.Util;
using MazeGame.Managers;
using DG.Tweening;

namespace MazeGame.UI
{
    public class LevelSelectionPath : MonoBehaviour
    {
        /// <summary>
        /// The mask's rect height decides how much of the solid line shows.
        /// </summary>
        [SerializeField]
        private RectMask2D _linePathMask;

        [SerializeField]
        private RectTransform _linePath;

        [SerializeField]
        private RectTransform _dottedPath;

        ///<summary>
        /// Enables the dottedpath gameobject.
        /// </summary>
        public void EnableOnlyDottedPath()
        {
            _linePathMask.gameObject.SetActive(false);
            _dottedPath.gameObject.SetActive(true);
        }

        ///<summary>
        /// Enables the linepath gameobject.
        /// </summary>
        public void EnableOnlyLinePath()
        {
            _dottedPath.gameObject.SetActive(false);
            _linePath.gameObject.SetActive(true);
            // With the mask disabled, the whole line shows without clipping.
            _linePathMask.enabled = false;
        }

        ///<summary>
        /// Plays a animation where the line, connected between the two levels unmasks itself with a animation.
        /// </summary>
        public void AnimateLinePathMask(float animationTime, GameObject currentLevelObject, GameObject targetLevelObject, bool targetIsAnotherTrack, bool fromStart)
        {
            // The target stays in the animating list until its own unlock animation completes and
            // removes it, or until an instant restore completes.
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Add(targetLevelObject);
            RectTransform maskedLinePathRectTransform = _linePathMask.GetComponent<RectTransform>();
            float heightToGo = Utility.ConvertToReferenceHeight(Mathf.Abs(currentLevelObject.transform.position.y - targetLevelObject.transform.position.y));

            Vector2 newPathSize = Vector2.zero;

            // When fromStart is false, the reveal extends the current height: a mask at 100 with a
            // distance of 80 grows to 180. When fromStart is true, the height is set to 80 alone.
            if (!fromStart)
            {
                newPathSize = new Vector2(maskedLinePathRectTransform.sizeDelta.x, maskedLinePathRectTransform.sizeDelta.y + heightToGo);
            }
            else
            {
                newPathSize = new Vector2(maskedLinePathRectTransform.sizeDelta.x, heightToGo);
            }

            _linePathMask.gameObject.SetActive(true);
            _linePathMask.enabled = true;
            maskedLinePathRectTransform.DOSizeDelta(newPathSize, animationTime).OnComplete(() => {
                // An animationTime of 0.01 or less counts as an instant restore, so the target
                // leaves the list without playing the 0.5 s unlock.
                if (animationTime > 0.01f)
                {
                    targetLevelObject.GetComponent<LevelSelectionNormalLevelButton>().Unlock(0.5f);
                }
                else
                {
                    Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Remove(targetLevelObject);
                }
                // A target on another track ends with the full line shown and the mask disabled,
                // through EnableOnlyLinePath.
                if (targetIsAnotherTrack)
                {
                    EnableOnlyLinePath();
                }
            });
        }

        /// <summary>
        /// Same reveal for a chest target; when the line reaches it, a chest whose reward was not
        /// received yet becomes openable.
        /// </summary>
        public void AnimateLinePathMask(float animationTime, GameObject currentLevelObject, ChestItemLevelSelection chest, bool targetIsAnotherTrack, bool fromStart)
        {
            RectTransform maskedLinePathRectTransform = _linePathMask.GetComponent<RectTransform>();
            float heightToGo = Utility.ConvertToReferenceHeight(Mathf.Abs(currentLevelObject.transform.position.y - chest.transform.position.y));

            Vector2 newPathSize = Vector2.zero;

            if (!fromStart)
            {
                newPathSize = new Vector2(maskedLinePathRectTransform.sizeDelta.x, maskedLinePathRectTransform.sizeDelta.y + heightToGo);
            }
            else
            {
                newPathSize = new Vector2(maskedLinePathRectTransform.sizeDelta.x, heightToGo);
            }
            _linePathMask.gameObject.SetActive(true);
            _linePathMask.enabled = true;
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Add(chest.gameObject);
            maskedLinePathRectTransform.DOSizeDelta(newPathSize, animationTime).OnComplete(() => {
                // Only a chest whose reward has not been received, checked by ChestId in
                // LevelManager, plays the ready-to-open animation.
                if (!Manager<LevelManager>.Instance.GetReceivedBonusLevelChest(chest.ChestId))
                {
                    chest.PlayAnimationReadyToBeOpened();
                }
                if (targetIsAnotherTrack)
                {
                    EnableOnlyLinePath();
                }
            });
        }
    }
}
