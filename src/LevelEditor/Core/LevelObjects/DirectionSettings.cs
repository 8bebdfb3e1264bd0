/*
 * Direction marker that owns a DirectionData, names itself from it and turns its transform to the
 * stored start direction. Awake creates the data with an Id such as "Direction5432" for instance
 * ID 5432. Start runs later, copies that Id to the object and applies the rotation, so data
 * assigned in between is what gets shown. Edit opens the direction options panel with this data
 * and object.
 */
using General.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class DirectionSettings : SelectableSettingsBase
	{
		public DirectionData Data { get; set; }

		public override void Awake()
		{
			base.Awake();

			// Select and Deselect in the base class tint this renderer, so it must be set before
			// either is called.
			spriteRenderer = GetComponent<SpriteRenderer>();
			Data = new DirectionData();
			Data.Id = string.Format("Direction{0}", GetInstanceID());
		}

		private void Start()
		{
			Id = Data.Id;
			name = Data.Id;
			transform.rotation = ConvertOrientationToRotation(Data.StartDirection);
		}

		public void SetRotation(DirectionOrientation direction)
		{
			transform.rotation = ConvertOrientationToRotation(Data.StartDirection);
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.DirectionOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.DirectionOptions.GetComponent<DirectionOptionsPanel>().EditExistingElement(Data, this);
		}

		/// <summary>
		/// Maps each direction to a Z rotation with Right as 0 degrees: Up 90, Down -90, Left 180.
		/// Any other value gives identity, which looks the same as Right.
		/// </summary>
		private Quaternion ConvertOrientationToRotation(DirectionOrientation startDirection)
		{
			switch (startDirection)
			{
				case DirectionOrientation.Up:
					return Quaternion.Euler(0, 0, 90);
				case DirectionOrientation.Right:
					return Quaternion.Euler(0, 0, 0);
				case DirectionOrientation.Down:
					return Quaternion.Euler(0, 0, -90);
				case DirectionOrientation.Left:
					return Quaternion.Euler(0, 0, 180);
				default:
					return Quaternion.identity;
			}
		}
	}
}
