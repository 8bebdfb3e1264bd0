/*
 * Spike object that owns a SpikeData and plays an in or out animation for its start state. Awake
 * creates the data with an Id such as "Spike5432", and Start names the object after it. Initialize
 * copies the damage, the two timers, the start state and the controller into Data and then plays
 * the matching animation. Edit opens the spike options panel.
 */
using General.Extensions;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class SpikeSettings : SelectableSettingsBase
	{
		private Animator animator;

		public SpikeData Data;

		public override void Awake()
		{
			base.Awake();

			spriteRenderer = GetComponent<SpriteRenderer>();
			animator = GetComponent<Animator>();
			Data = new SpikeData();
			Data.Id = string.Format("Spike{0}", GetInstanceID());
		}

		public void Start()
		{
			Id = Data.Id;
			name = Id;
			SetStartState("SpikeIn");
		}

		/// <summary>
		/// Writes the values into the existing Data, so a panel already holding that object sees
		/// the change.
		/// </summary>
		public void Initialize(float damage, float timerDeadly, float timerFriendly, string startState, SpikeController controller)
		{
			Data.Damage = damage;
			Data.TD = timerDeadly;
			Data.TF = timerFriendly;
			Data.StartState = startState;
			Data.Controller = controller;
			SetStartState(startState);
		}

		/// <summary>
		/// Compares the string with the names of SpikeState.In and SpikeState.Out. If it matches
		/// neither, no animation is played.
		/// </summary>
		public void SetStartState(string state)
		{
			if (state == SpikeState.In.ToString())
			{
				animator.Play("SpikeIn");
			}
			else if (state == SpikeState.Out.ToString())
			{
				animator.Play("SpikeOut");
			}
		}

        public override void Edit()
        {
            base.Edit();

            Manager<PanelManager>.Instance.GoToPanel(PanelType.SpikeOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.SpikeOptions.GetComponent<SpikeOptionsPanel>().EditExistingElement(Data, this);
        }
	}
}
