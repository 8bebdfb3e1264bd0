/*
 * Plays a key pickup or key use animation on this object's Animator. The Animator is switched on
 * for the clip, and a coroutine switches it off after a length looked up for the clip. Start must
 * run first so the Animator is cached.
 */
using System.Collections;
using General.Util;
using UnityEngine;

namespace MazeGame.Core.Animation
{
	public class KeyPickupAnimation : MonoBehaviour
	{
		private const string NAME_PICKUP_ANIMATION = "StartPickUp";
		private const string NAME_USE_ANIMATION = "StartUsePickUp";
		private Animator _animator;
		
		
		private void Start()
		{
			_animator = GetComponent<Animator>();
		}

		public void PickupKey()
		{
			StartCoroutine(WaitAnimationCompleted(Utility.AnimationLength(_animator, "PickUpKey")));
			_animator.enabled = true;
			_animator.Play(NAME_PICKUP_ANIMATION);
		}
		
		private IEnumerator WaitAnimationCompleted(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);

			// Stops the Animator updating until PickupKey or UsePickUpKey enables it again.
			_animator.enabled = false;
		}

		public void UsePickUpKey()
		{
			StartCoroutine(WaitAnimationCompleted(Utility.AnimationLength(_animator, "UsePickUp")));
			_animator.enabled = true;
			_animator.Play(NAME_USE_ANIMATION);
		}
	}
}
