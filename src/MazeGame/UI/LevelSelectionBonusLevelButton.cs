/*
 * Draws the path from a bonus-level button to the next bonus level or to a bonus chest by resizing
 * a mask over the path image, which takes the place of a dotted line. EnablePath sizes the mask at
 * once. Each AnimatePath overload tweens the mask height to the vertical gap between the two
 * objects. On completion, the level overload unlocks the next level and the chest overload makes
 * the chest openable.
 */
using DG.Tweening;
using UnityEngine;
using MazeGame.Managers;
using General.Util;

namespace MazeGame.UI
{
    public class LevelSelectionBonusLevelButton : LevelSelectionLevelButton
	{
        [SerializeField]
        private RectTransform _dottedLine;
        [SerializeField]
        private RectTransform _maskPathLine;
        [SerializeField]
        private RectTransform _pathLine;

        public void EnablePath()
        {
            // The mask height is twice the dotted line's height, so a 150-high dotted line gives a
            // 300-high mask. The width always follows the path image.
            float lineHeight = _dottedLine.sizeDelta.y * 2;

            _dottedLine.gameObject.SetActive(false);
            Vector2 pathSize = new Vector2(_pathLine.sizeDelta.x, lineHeight);
            _maskPathLine.gameObject.SetActive(true);
            _maskPathLine.sizeDelta = pathSize;
        }

        public void AnimatePath(float animationTime, LevelSelectionBonusLevelButton nextBonusLevel)
        {
            // The next level is listed as animating before the tween starts.
            Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Add(nextBonusLevel.gameObject);

            // The absolute vertical gap works whichever object is higher, and
            // ConvertToReferenceHeight turns it into the value used as the mask height.
            float lineHeight = Utility.ConvertToReferenceHeight( Mathf.Abs( transform.position.y - nextBonusLevel.transform.position.y ) );
            Vector2 pathSize = new Vector2( _pathLine.sizeDelta.x, lineHeight );

            _maskPathLine.DOSizeDelta(pathSize, animationTime).OnComplete(() =>
            {
                // The dotted line stays visible until the mask has finished growing.
                _dottedLine.gameObject.SetActive( false );
                nextBonusLevel.Unlock( 0.5f );
            } );
        }

        /// <summary>
        /// Unlike the level overload, this one does not register the chest as animating; the chest
        /// becomes openable once the mask has grown to it.
        /// </summary>
        public void AnimatePath(float animationTime, ChestItemLevelSelection bonusChest)
        {
            // Same sizing as the level overload, measured to the chest's position.
            float lineHeight = Utility.ConvertToReferenceHeight(Mathf.Abs(transform.position.y - bonusChest.transform.position.y));
            Vector2 pathSize = new Vector2(_pathLine.sizeDelta.x, lineHeight);

            _maskPathLine.DOSizeDelta(pathSize, animationTime).OnComplete(() =>
            {
                _dottedLine.gameObject.SetActive(false);
                bonusChest.PlayAnimationReadyToBeOpened();
            });
        }
    }
}
