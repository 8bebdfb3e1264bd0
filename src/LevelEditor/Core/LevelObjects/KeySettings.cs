/*
 * Key object that owns a KeyData and colours an LED sprite to match the key colour. Awake creates
 * the data. Start runs later, finds the LED on the first grandchild and applies Data.Color.
 * Because the LED renderer is fetched in Start, SetColor can only be used from that point on. Edit
 * opens the key options panel through OpenExistingElement with this data and object.
 */
using General.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class KeySettings : BaseSettings
	{
		[SerializeField] private Color[] _colors;

		private SpriteRenderer ledRenderer;

		public KeyData Data;

		void Awake()
		{
			Data = new KeyData();
		}

		void Start()
		{
			// The LED is looked up by position: the first child of the first child.
			ledRenderer = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
			SetColor((KeyColor)Data.Color);
		}

		/// <summary>
		/// Enum values A to D pick _colors[0] to _colors[3], so the array needs four entries. Any
		/// other value leaves the LED colour as it is.
		/// </summary>
		public void SetColor(KeyColor color)
		{
			switch (color)
			{
				case KeyColor.A:
					{
						ledRenderer.color = _colors[0];
						break;
					}

				case KeyColor.B:
					{
						ledRenderer.color = _colors[1];
						break;
					}

				case KeyColor.C:
					{
						ledRenderer.color = _colors[2];
						break;
					}

				case KeyColor.D:
					{
						ledRenderer.color = _colors[3];
						break;
					}

				default:
					{
						break;
					}
			}
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.KeyOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.KeyOptions.GetComponent<KeyOptionsPanel>().OpenExistingElement(Data, this);
		}
	}
}
