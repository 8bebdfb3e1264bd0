/*
 * Turret object that owns a TurretData with an Id such as "Turret5432". Start names the object
 * after that Id. Edit opens the turret options panel.
 */
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;
using LevelEditor.Core.Serializable;

namespace LevelEditor.Core.LevelObjects
{
    public class TurretSettings : SelectableSettingsBase
    {
        public TurretData Data { get; set; }

        public override void Awake()
        {
            base.Awake();

            spriteRenderer = GetComponent<SpriteRenderer>();
            Data = new TurretData();
            Data.Id = string.Format("Turret{0}", GetInstanceID());
        }

        void Start()
        {
            Id = Data.Id;
            name = Data.Id;
        }

        public override void Edit()
        {
            base.Edit();

            Manager<PanelManager>.Instance.GoToPanel(PanelType.TurretOptions);
            Manager<LevelCreationManager>.Instance.State = State.SetProperties;
            // Unlike the other objects, only the data is passed to the panel here, not this
            // object.
            Manager<PanelManager>.Instance.TurretOptions.GetComponent<TurretOptionsPanel>().EditExistingElement(Data);
        }
    }
}
