/*
 * Collects the world, level, column and row inputs for a new level, then clears the editor and
 * builds a new grid. OnEnable resets the fields and the level creation manager's file name and
 * settings each time the panel is shown. Create validates the input, stores it through
 * ProcessInput, switches to the editor screen and rebuilds the maze.
 */
using System;
using TMPro;
using UnityEngine;

namespace LevelEditor.UI.Panels
{
	using General.Util;
	using General.Extensions;
	using Managers;
	using Core.LevelObjects;
	using Util.Extensions;

	public class NewOptionsPanel : MonoBehaviour
	{
		[SerializeField] private TMP_InputField inpWorld;
		[SerializeField] private TMP_InputField inpLevel;
		[SerializeField] private TMP_InputField ColumnsInput;
		[SerializeField] private TMP_InputField RowsInput;

		private void OnEnable()
		{
			inpLevel.text	  = "";
			inpWorld.text	  = "";
			ColumnsInput.text = "";
			RowsInput.text	  = "";

			// Prefills the world with the last world that was used, which ProcessInput saves.
			inpWorld.text = MazeGame.Managers.Manager<MazeGame.Managers.PlayerSettingsManager>.Instance.GetSetting(MazeGame.Managers.PlayerSettingsManager.StrSetting.LevelOptions_DefaultWorld);

			Manager<LevelCreationManager>.Instance.Filename      = "";
			Manager<LevelCreationManager>.Instance.LevelSettings = new LevelSettings();
		}

		/// <summary>
		/// Only checks that each field is non-empty; it does not check that columns and rows are
		/// numbers.
		/// </summary>
		public bool AreAllFieldsValidated()
		{
			if (inpLevel.text == "" || inpWorld.text == "")
				return false;

			if (ColumnsInput.text == "" || RowsInput.text == "")
				return false;

			return true;
		}

		public bool ProcessInput()
		{
			if (!AreAllFieldsValidated())
				return false;

			// Convert.ToInt16 throws FormatException on non-numeric text and OverflowException
			// above 32767, because validation only rejects empty fields.
			Manager<LevelCreationManager>.Instance.LevelSettings.Columns = Convert.ToInt16(ColumnsInput.text);
			Manager<LevelCreationManager>.Instance.LevelSettings.Rows    = Convert.ToInt16(RowsInput.text);

			// The level name is "world-level"; for example, world "2" and level "5" give "2-5",
			// which is also used as the file name.
			Manager<LevelCreationManager>.Instance.LevelName.text = $"{inpWorld.text}-{inpLevel.text}";
			Manager<LevelCreationManager>.Instance.Filename       = Manager<LevelCreationManager>.Instance.LevelName.text;

			MazeGame.Managers.Manager<MazeGame.Managers.PlayerSettingsManager>.Instance.SetString(MazeGame.Managers.PlayerSettingsManager.StrSetting.LevelOptions_DefaultWorld, inpWorld.text);

			return true;
		}

		public void Create()
		{
			if (!AreAllFieldsValidated())
				return;

			// The bool result is not checked, because the same validation has just passed.
			ProcessInput();

			Manager<PanelManager>.Instance.GoToScreen(ScreenType.EditorScreen);
			Manager<PanelManager>.Instance.GoToPanel(PanelType.MazeOptions);

			Manager<PanelManager>.Instance.Popups[PopupType.ExportSettings].GetComponent<PopUps.ExportSettingsPopUp>().ResetValues();
			Manager<LevelCreationManager>.Instance.LevelSettings.LevelVersion = -1;

			// By now ProcessInput has stored the new Columns and Rows, before the old maze is
			// deleted and the grid is created.
			Manager<LevelCreationManager>.Instance.DeleteMaze();
			Manager<LevelCreationManager>.Instance.CreateGrid();
		}
	}
}
