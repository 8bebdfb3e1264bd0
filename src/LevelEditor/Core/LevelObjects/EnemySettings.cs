/*
 * Creates an empty EnemyData in Awake. On Edit it shows the enemy options panel, puts the editor
 * into property editing, and passes the panel that data and this object.
 */
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class EnemySettings : BaseSettings
	{
		public EnemyData Data { get; set; }

		void Awake()
		{
			Data = new EnemyData();
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.EnemyOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.EnemyOptions.GetComponent<EnemyOptionsPanel>().EditExistingElement(Data, this);
		}
	}
}
