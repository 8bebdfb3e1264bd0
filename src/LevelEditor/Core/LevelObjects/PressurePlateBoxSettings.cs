/*
 * Creates an empty PressurePlateBoxData in Awake. On Edit it shows the pressure plate box options
 * panel, switches the editor to property editing, and passes that data and this object to the
 * panel.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
    public class PressurePlateBoxSettings : BaseSettings
    {
        public PressurePlateBoxData Data;
        void Awake()
        {
            Data = new PressurePlateBoxData();
        }

        public override void Edit()
        {
            base.Edit();

            Manager<PanelManager>.Instance.GoToPanel(PanelType.PressurePlateBoxOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			// The panel receives this object along with the data, so it can work with both.
			Manager<PanelManager>.Instance.PressurePlateBoxOptions.GetComponent<PressurePlateBoxOptionsPanel>().EditExistingElement(Data, this);
        }
    }
}
