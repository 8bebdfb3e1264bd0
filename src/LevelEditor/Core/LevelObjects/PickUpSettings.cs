/*
 * Pick-up object that owns a PickUpData. Awake gives it an Id and Start names the object after it.
 * Edit opens the pick-up options panel with this data and object.
 */
using LevelEditor.Managers;
using UnityEngine;
using LevelEditor.Util.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.UI.Panels;

namespace LevelEditor.Core.LevelObjects
{
	public class PickUpSettings : BaseSettings
	{
        public PickUpData Data { get; set; }

        void Awake ()
        {
            Data = new PickUpData();
            // Unlike other objects, the Id is the bare instance ID with no prefix, for example
            // "5432".
            Data.Id = GetInstanceID().ToString();
		}
		
		void Start ()
        {
            name = Data.Id;
        }

        public override void Edit()
        {
            base.Edit();

            Manager<PanelManager>.Instance.GoToPanel(PanelType.PickUpOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.PickUpOptions.GetComponent<PickUpOptionsPanel>().EditExistingElement(Data, this);
        }
	}
}
