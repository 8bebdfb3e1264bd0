/*
 * Groups a level's buttons, switches and turrets into three XML arrays named Button, Switch and
 * Turret, each an empty list until filled.
 */
using LevelEditor.Core.LevelObjects;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
	public class WallPuzzleElementData
	{
		#region Public Properties

		[XmlArray("Button"), XmlArrayItem(Type = typeof(ButtonData))]
		public List<ButtonData> Buttons = new List<ButtonData>();

		[XmlArray("Switch"), XmlArrayItem(Type = typeof(SwitchData))]
		public List<SwitchData> Switches = new List<SwitchData>();

		[XmlArray("Turret"), XmlArrayItem(Type = typeof(TurretData))]
		public List<TurretData> Turrets = new List<TurretData>();

		#endregion
	}
}
