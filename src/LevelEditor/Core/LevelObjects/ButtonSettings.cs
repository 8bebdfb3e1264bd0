/*
 * Keeps a button's serializable data, created empty in Awake, and on Edit opens the shared
 * interactable options panel so that data can be changed.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class ButtonSettings : BaseSettings
	{
		public ButtonData Data { get; set; }

        public void Awake()
        {
            Data = new ButtonData();
        }

        public override void Edit()
        {
            base.Edit();

            // The panel switch, the editor state change and the EditButton hand-off run in this
            // order; switches use the same panel through EditSwitch.
            Manager<PanelManager>.Instance.GoToPanel(PanelType.InteractableOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.InteractableOptions.GetComponent<InteractableOptionsPanel>().EditButton(Data, this);
		}
	}
}
