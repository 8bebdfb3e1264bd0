/*
 * Wall joint that fades its sprite, found on the first child's first child, to full opacity on
 * activation and to half on deactivation. Start must run first.
 */
using DG.Tweening;
using UnityEngine;

namespace MazeGame.Core
{
    public class JointDrainMechanic : WallBaseMechanic
    {
        private SpriteRenderer _spriteRenderer;

        public void Start()
        {
            _spriteRenderer = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
        }
        public void ActivateJoint()
        {
            _spriteRenderer.DOFade(1, 0.1f);
        }

        public void DeActivateJoint()
        {
            _spriteRenderer.DOFade(0.5f, 0.3f);
        }
    }
}
