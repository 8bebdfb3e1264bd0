/*
 * Shared base for objects that can be highlighted in the editor. Awake sets up the normal and
 * selected colours. Each subclass calls base.Awake and then assigns spriteRenderer itself, and
 * Select and Deselect then tint that renderer.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class SelectableSettingsBase : BaseSettings
	{
		/// <summary>
		/// Stays null here; Select and Deselect need a subclass to assign it first.
		/// </summary>
		protected SpriteRenderer spriteRenderer;

		protected Color normalColor;
		protected Color selectedColor;

		/// <summary>
		/// Level object Id. Any object or element.
		/// </summary>
		public string Id { get; set; }

        public virtual void Awake()
        {
            normalColor = new Color(1, 1, 1, 1);
            selectedColor = Color.green;
		}

		/// <summary>
		/// Tints the sprite green. Deselect restores opaque white.
		/// </summary>
		public void Select()
		{
			spriteRenderer.color = selectedColor;
		}

		public void Deselect()
		{
			spriteRenderer.color = normalColor;
		}
	}
}
