/*
 * Plays the coin pickup animation on demand and keeps the Animator switched off the rest of the
 * time. Each PickupCoin call enables the Animator, restarts the pickup state and cancels any
 * pending disable. It then schedules a single coroutine that switches the Animator off after the
 * clip length.
 */
using System.Collections;
using System.Collections.Generic;
using General.Util;
using UnityEngine;

namespace MazeGame.Core.Animation
{
    public class PacmanCoinPickupAnimation : MonoBehaviour
    {

        private Animator _animator;

        private Coroutine _disableAnimator;

        // Start is called before the first frame update
        void Start()
        {
            _animator = GetComponent<Animator>();
            _animator.enabled = false;
        }

        public void PickupCoin()
        {
            _animator.enabled = true;
            _animator.Play("PickUpStart");

            if (_disableAnimator != null)
                StopCoroutine(_disableAnimator);

            _disableAnimator =
                StartCoroutine(DisableAnimator(Utility.AnimationLength(_animator, "CoinPickUpTop")));
            

        }

        private IEnumerator DisableAnimator(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            _animator.enabled = false;

        }
        
        
    }
    
}
