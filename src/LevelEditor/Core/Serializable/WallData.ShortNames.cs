/*
 * Lists a level's wall-placed elements (portals, directions, turrets, switches, buttons, doors and
 * rotator walls), each under a short array name from P to RW and each starting empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class WallData
    {
        /// <summary>
        /// XmlSerializer matches these names when reading, so changing one makes existing files
        /// load that list as empty.
        /// </summary>
        [XmlArray("P")]
        [XmlArrayItem(Type = typeof(PortalData))]
        public List<PortalData> Portals = new List<PortalData>();

        [XmlArray("D")]
        [XmlArrayItem(Type = typeof(DirectionData))]
        public List<DirectionData> Directions = new List<DirectionData>();

        [XmlArray("T")]
        [XmlArrayItem(Type = typeof(TurretData))]
        public List<TurretData> Turrets = new List<TurretData>();

        [XmlArray("S")]
        [XmlArrayItem(Type = typeof(SwitchData))]
        public List<SwitchData> Switchs = new List<SwitchData>();

        [XmlArray("B")]
        [XmlArrayItem(Type = typeof(ButtonData))]
        public List<ButtonData> Buttons = new List<ButtonData>();

        [XmlArray("Dr")]
        [XmlArrayItem(Type = typeof(DoorData))]
        public List<DoorData> Doors = new List<DoorData>();
        [XmlArray("RW")]
        [XmlArrayItem(Type = typeof(RotatorWallData))]
        public List<RotatorWallData> RotatorWalls = new List<RotatorWallData>();

    }
}
