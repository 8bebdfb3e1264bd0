/*
 * Creates an empty SwitchData in Awake. On Edit it opens the shared interactable options panel
 * through EditSwitch, passing that data and this object.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class SwitchSettings : BaseSettings
	{
        public SwitchData Data { get; set; }

        public void Awake()
        {
            Data = new SwitchData();
        }

        public override void Edit()
        {
            base.Edit();

            Manager<PanelManager>.Instance.GoToPanel(PanelType.InteractableOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			// Uses the same panel as buttons, but calls EditSwitch instead of EditButton.
			Manager<PanelManager>.Instance.InteractableOptions.GetComponent<InteractableOptionsPanel>().EditSwitch(Data, this);
        }
	}
}
