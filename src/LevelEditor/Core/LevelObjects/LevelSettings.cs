using General.Extensions;

namespace LevelEditor.Core.LevelObjects
{
	/// <summary>
	/// Contains level settings.
	/// </summary>
	public class LevelSettings
	{
		/// <summary>
		/// Total amount of columns.
		/// </summary>
		public int Columns { get; set; }
		
		/// <summary>
		/// Total amount of rows.
		/// </summary>
		public int Rows { get; set; }

		/// <summary>
		/// Forced full screen tag.
		/// </summary>
		public bool IsForcedFullScreen { get; set; }

		/// <summary>
		/// Indicates the level designer.
		/// </summary>
		public Designer Designer { get; set; }

		/// <summary>
		/// Version of the level data.
		/// </summary>
		public int LevelVersion { get; set; }

		/// <summary>
		/// -1 marks level data with no version set.
		/// </summary>
		public LevelSettings()
		{
			LevelVersion = -1;
			Designer = Designer.None;
		}
	}
}
