/*
 * Portal object whose tile, on state and linked object Ids are set from outside. Initialize then
 * names the object after Id and plays the open or closed animation. Awake finds the sprite and
 * animator on the second child and sets the collider radius. It has no data class and does not
 * override Edit.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class PortalSettings : SelectableSettingsBase
	{
		private Animator animator;
        
		public string TileId { get; set; }

		public bool IsOn { get; set; }

		public List<string> LinkedObjectIds { get; set; }

		public override void Awake()
		{
			base.Awake();

			spriteRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
			animator = transform.GetChild(1).GetComponent<Animator>();
			// Sets the circle collider radius to 0.5 in local units.
			GetComponent<CircleCollider2D>().radius = .5f;
		}

		/// <summary>
		/// Call this after Id and IsOn are assigned, because it reads both of them.
		/// </summary>
		public void Initialize()
		{
			name = Id;

			if (IsOn)
			{
				animator.Play("PortalOpen");
			}
			else
			{
				animator.Play("PortalClose");
			}
		}

		public void SetID(string id)
		{
			Id = id;
		}
    }
}
