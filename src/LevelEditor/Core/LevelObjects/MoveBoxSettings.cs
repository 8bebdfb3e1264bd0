/*
 * Movable box that owns a MoveBoxData and shows a sprite for its box type. Awake creates the data
 * and caches the renderer. Start applies Data.Type, so a type loaded in between is what is shown.
 * Edit opens the move box options panel with this data and object.
 */
using System;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using LevelEditor.UI.Panels;
using UnityEngine;
using LevelEditor.Util.Extensions;
using General.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	public class MoveBoxSettings : BaseSettings
	{
		public MoveBoxData Data { get; set; }

		SpriteRenderer spriteRenderer;

		void Awake()
		{
			Data = new MoveBoxData();
			spriteRenderer = GetComponent<SpriteRenderer>();
		}

		void Start()
		{
			SetType(Data.Type);
		}

		public override void Edit()
		{
			base.Edit();

			Manager<PanelManager>.Instance.GoToPanel(PanelType.MoveBoxOptions);
			Manager<LevelCreationManager>.Instance.State = State.SetProperties;
			Manager<PanelManager>.Instance.MoveBoxOptions.GetComponent<MoveBoxOptionsPanel>().EditExistingElement(Data, this);
		}

		/// <summary>
		/// Normal uses the BoxNormal sprite and Explosive uses BoxExploding, both from
		/// ResourcesManager. Other values keep the current sprite.
		/// </summary>
		public void SetType(BoxType Type)
		{
			switch (Type)
			{
				case BoxType.Normal:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.BoxNormal;
						break;
					}
				case BoxType.Explosive:
					{
						spriteRenderer.sprite = Manager<ResourcesManager>.Instance.BoxExploding;
						break;
					}
				default:
					{
						break;
					}
			}
		}
	}
}
