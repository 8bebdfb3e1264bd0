/*
 * Shrinks a ring to nothing over four seconds, resets it to scale 2 and restarts from its own
 * completion callback, repeating forever.
 */
using DG.Tweening;
using General.Extensions;
using General.Util;
using UnityEngine;

namespace MazeGame.Core
{
    public class FinishRingMechanic : MonoBehaviour
    {
        private const float DEFAULTSCALE = 2;

        public void AnimateRing()
        {
            transform.DOScale(0, 4).SetEase(Ease.Linear).OnComplete(() =>
            {
                transform.localScale = new Vector3(DEFAULTSCALE, DEFAULTSCALE, 0);
                AnimateRing();
            });
        }
    }
}
