/*
 * Grid floor tile that records its type, column and row, and shows its state through its sprite.
 * Initialize must run first, because it fetches the renderer and the colours that Select,
 * DeSelect, ChangeType and SetActive use. Deleting and respawning only hide or show the renderer
 * and flip IsActive. The object itself stays in place, so a deleted tile can be restored with
 * Respawn.
 */
using General.Extensions;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class FloorSettings : MonoBehaviour
	{
		// SpriteRenderer component.
		private SpriteRenderer spriteRenderer;

		/// <summary>
		/// The normal colour is opaque white, which leaves the sprite untinted. The selected colour
		/// is a green tint.
		/// </summary>
		private Color normalColor;
		private Color selectedColor;

		/// <summary>
		/// Floor type.
		/// </summary>
		public FloorType Type { get; set; }

		/// <summary>
		/// Column index.
		/// </summary>
		public int Column { get; set; }

		/// <summary>
		/// Row index.
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		/// In use tag.
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// Id in the format "column,row".
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// Marks the tile active and sets both names. For example, an Ice tile at column 3, row 7
		/// gets the object name "FloorIce, 3,7" and the Id "3,7".
		/// </summary>
		public void Initialize(FloorType type, int column, int row)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			normalColor = new Color(1, 1, 1, 1);
			selectedColor = Color.green;
			IsActive = true;
			Type = type;
			Column = column;
			Row = row;
			SetName();
			Id = string.Format("{0},{1}", Column.ToString(), Row.ToString());
		}

		private void SetName()
		{
			gameObject.name = string.Format("Floor{0}, {1},{2}", Type.ToString(), Column.ToString(), Row.ToString());
		}

		/// <summary>
		/// Action of deleted floor.
		/// </summary>
		public void Delete()
		{
			// Only acts when the tile is active, so deleting an already deleted tile does nothing.
			if( IsActive ) SetActive(false);
		}

		/// <summary>
		/// Action of respawn floor.
		/// </summary>
		public void Respawn()
		{
			if( !IsActive ) SetActive(true);
		}

		public void Select()
		{
			spriteRenderer.color = selectedColor;
		}

		public void DeSelect()
		{
			spriteRenderer.color = normalColor;
		}

		/// <summary>
		/// Each known type swaps in the matching sprite from ResourcesManager and updates Type. Any
		/// other value returns early and changes neither the sprite nor Type.
		/// </summary>
		public void ChangeType(FloorType newType)
		{
			switch (newType)
			{

				case FloorType.Normal:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.FloorNormal;
						Type = newType;
						break;
					}
				case FloorType.Ice:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.FloorIce;
						Type = newType;
						break;
					}
				case FloorType.Breakable:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.FloorBreakable;
						Type = newType;
						break;
					}
				case FloorType.Drain:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.FloorDrain;
						Type = newType;
						break;
					}
				default:
					{
						return;
					}
			}
		}

		/// <summary>
		/// Toggles only the renderer's visibility, not the GameObject, and keeps IsActive in step
		/// with it.
		/// </summary>
		public void SetActive(bool becomeActive)
		{
			if( becomeActive == false )
			{
				spriteRenderer.enabled = false;
			}
			else
			{
				spriteRenderer.enabled = true;
			}

			IsActive = becomeActive;
		}
	}
}
