/*
 * Marks a rotating wall piece by id and fades its sprite to 20% opacity while an Enemy-tagged
 * collider overlaps it, restoring full opacity when it leaves.
 */
using DG.Tweening;
using UnityEngine;

namespace MazeGame.Core
{
    public class RotatorWallMechanic : WallBaseMechanic
    {
        public void Initialize(string id)
        {
            Id = id;
        }
        
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(collision.gameObject.tag == "Enemy")
            {
                // Both fades take 0.1 s, so the wall dims and recovers quickly as an enemy passes.
                GetComponent<SpriteRenderer>().DOFade(0.2f, 0.1f);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.tag == "Enemy")
            {
                GetComponent<SpriteRenderer>().DOFade(1f, 0.1f);
            }
        }
    }
}
