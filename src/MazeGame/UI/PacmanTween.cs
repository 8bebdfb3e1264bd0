/*
 * Flies this object from a start point to an end point in a DOTween sequence. When the move
 * finishes, the in-game screen shows the coin pickup and the object hides itself.
 */
using MazeGame.Managers;
using UnityEngine;
using DG.Tweening;
using General.Util;
using MazeGame.Util;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class PacmanTween : MonoBehaviour
    {
        private float startScale = 1.2f;
        private const float TWEEN_MOVE_SPEED = 0.06f;
        private const float TWEEN_SCALE_SPEED = 0.05f;
        private Sequence moveSeq;

        public void TweenMove(Vector2 startPos, Vector2 endPos)
        {
            if(moveSeq != null)
            {
                // Killing with complete set to true finishes the previous sequence first, which
                // runs its completion callback before the new move starts.
                moveSeq.Kill(true);
            }

            transform.localScale = new Vector3(startScale, startScale, startScale);
            gameObject.SetActive(true);
            // The duration grows with distance. For example, if PixelsToCentimeters returns 10,
            // the move lasts 0.6 seconds.
            float duration = Utility.PixelsToCentimeters(Vector2.Distance(startPos, endPos)) * TWEEN_MOVE_SPEED;
            transform.DOKill(true);
            transform.position = startPos;
            moveSeq = DOTween.Sequence();
            moveSeq.Append(transform.DOMove(endPos, duration, false).OnComplete(() =>
            {
                Manager<MenuManager>.Instance.GetScreen(Extensions.ScreenType.InGame).GetComponent<GameScreen>().PickUpPacmanCoinVisual();
                transform.gameObject.SetActive(false);
            }));
        }
    }
}
