/*
 * Door object that owns a DoorData, tints its door sprite by colour and animates opening and
 * closing. Awake creates the data with an Id such as "Door5432". Start copies that Id to the
 * object and then applies the stored colour and closed state, so values loaded into Data before
 * Start are what appear. Edit opens the door options panel with this data and object.
 */
using DG.Tweening;
using General.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class DoorSettings : SelectableSettingsBase
	{
		public DoorData Data { get; set; }


		[SerializeField] private Color[] _colors;

		public override void Awake()
		{
			base.Awake();
			// The renderer is on the first child, so both the tint and the scale tween act on the
			// child, not on this transform.
			spriteRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
			Data = new DoorData();
			Data.Id = string.Format("Door{0}", GetInstanceID());
		}

		private void Start()
		{
			Id = Data.Id;
			name = Id;
			SetColor((DoorColor)Data.Color);
			SetClosed(Data.IsClosed);
		}

		/// <summary>
		/// Enum values A to D pick _colors[0] to _colors[3], so the serialized array needs at least
		/// four entries. Any other value leaves the current colour unchanged.
		/// </summary>
		public void SetColor(DoorColor color)
		{
			switch (color)
			{
				case DoorColor.A:
					{
						spriteRenderer.color = _colors[0];
						break;
					}

				case DoorColor.B:
					{
						spriteRenderer.color = _colors[1];
						break;
					}

				case DoorColor.C:
					{
						spriteRenderer.color = _colors[2];
						break;
					}

				case DoorColor.D:
					{
						spriteRenderer.color = _colors[3];
						break;
					}

				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// Uses DOTween to scale the door sprite on Y over 0.5 seconds: down to 0 when open, back
		/// to 1 when closed.
		/// </summary>
		public void SetClosed(bool isClosed)
		{
			if (isClosed == false)
			{
				spriteRenderer.transform.DOScaleY(0, 0.5f);
			}
			else
			{
				spriteRenderer.transform.DOScaleY(1, 0.5f);
			}
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.DoorOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.DoorOptions.GetComponent<DoorOptionsPanel>().EditExistingElement(Data, this);
		}
	}
}
