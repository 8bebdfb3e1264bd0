/*
 * Holds a level's rotator walls and doors as two XML arrays, RotatorWall and Door, each
 * initialized to an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using General.Extensions;
using LevelEditor.Core.LevelObjects;

namespace LevelEditor.Core.Serializable
{
	public class WallData
	{
		#region Public Properties

		[XmlArray("RotatorWall"), XmlArrayItem(Type = typeof(RotatorWallData))]
		public List<RotatorWallData> RotatorWalls = new List<RotatorWallData>();

		[XmlArray("Door"), XmlArrayItem(Type = typeof(DoorData))]
		public List<DoorData> Doors = new List<DoorData>();

		#endregion
	}
}
