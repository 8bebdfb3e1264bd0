/*
 * Number object that owns a NumberData and shows a number in a TextMeshPro label. Awake creates
 * the data and finds the label. Edit opens the number options panel with this data and object.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using TMPro;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class NumberSettings : BaseSettings
	{
		public NumberData Data;

		private TextMeshPro text;

		private void Awake()
		{
			Data = new NumberData();
			// The label is found by position, on the first child of the first child.
			text = transform.GetChild(0).GetChild(0).GetComponent<TextMeshPro>();
		}

		/// <summary>
		/// Writes the decimal text of the number, for example 12 as "12". This only changes the
		/// display and does not touch Data.
		/// </summary>
		public void SetNumber(int number)
		{
			text.text = number.ToString();
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.NumberOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.NumberOptions.GetComponent<NumberOptionsPanel>().EditExistingElement(Data, this);
		}
	}
}
