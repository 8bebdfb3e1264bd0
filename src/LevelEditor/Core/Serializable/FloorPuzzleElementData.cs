/*
 * Groups every floor-placed puzzle element of a level into named XML arrays, one per element type,
 * kept inside the FEs element of the saved level. Each list is a public field that starts empty,
 * so code can add to it without a null check. An unused type is written as an empty array element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class FloorPuzzleElementData
    {
        #region Floor Transform Section
        #region Enemy
        /// <summary>
        /// Enemies appear under an Enemy array element, and each item is serialized as EnemyData.
        /// </summary>
        [XmlArray("Enemy")]
        [XmlArrayItem(Type = typeof(EnemyData))]
        public List<EnemyData> Enemies = new List<EnemyData>();
        #endregion


        #endregion

        #region Floor Section
        #region Sliders & Wall Switches
        #region Spikes
        /// <summary>
        /// The array name, not the field name, is what appears in the file, so the mixed casing of
        /// these fields does not change the XML.
        /// </summary>
        [XmlArray("Spike")]
        [XmlArrayItem(Type = typeof(SpikeData))]
        public List<SpikeData> Spikes = new List<SpikeData>();
        #endregion
        #region Keys
        [XmlArray("Key")]
        [XmlArrayItem(Type = typeof(KeyData))]
        public List<KeyData> keys = new List<KeyData>();
        #endregion
        #region Portals
        [XmlArray("Portal")]
        [XmlArrayItem(Type = typeof(PortalData))]
        public List<PortalData> portals = new List<PortalData>();
        #endregion
        #region Direction
        [XmlArray("Direction")]
        [XmlArrayItem(Type = typeof(DirectionData))]
        public List<DirectionData> directions = new List<DirectionData>();
        #endregion
        #region Rotator
        [XmlArray("Rotator")]
        [XmlArrayItem(Type = typeof(RotatorData))]
        public List<RotatorData> rotators = new List<RotatorData>();
        #endregion
        #endregion
        #region Numbers
        [XmlArray("Number")]
        [XmlArrayItem(Type = typeof(NumberData))]
        public List<NumberData> numbers = new List<NumberData>();
        #endregion
        #region Moving Boxes
        [XmlArray("MoveBox")]
        [XmlArrayItem(Type = typeof(MoveBoxData))]
        public List<MoveBoxData> boxes = new List<MoveBoxData>();
        #endregion
        #region PressurePlateBox
        [XmlArray("PressurePlateBox")]
        [XmlArrayItem(Type = typeof(PressurePlateBoxData))]
        public List<PressurePlateBoxData> pressurePlates = new List<PressurePlateBoxData>();
        #endregion
        #region Stop Tile
        [XmlArray("StopTile")]
        [XmlArrayItem(Type = typeof(StopTileData))]
        public List<StopTileData> stopTiles = new List<StopTileData>();
        #endregion
        #region Batteries
        /// <summary>
        /// Each battery item carries only a tile id.
        /// </summary>
        [XmlArray("Battery")]
        [XmlArrayItem(Type = typeof(BatteryData))]
        public List<BatteryData> batteries = new List<BatteryData>();
        #endregion
        #region Pacaman Doors
        [XmlArray("PacmanDoor")]
        [XmlArrayItem(Type = typeof(PacmanDoorData))]
        public List<PacmanDoorData> pacmanDoors = new List<PacmanDoorData>();
        #endregion
        #region Pacman Key
        /// <summary>
        /// PacmanKey, Spawn and End entries hold bare strings in item elements Pk, S and E instead
        /// of data objects.
        /// </summary>
        [XmlArray("PacmanKey")]
        [XmlArrayItem("Pk")]
        public List<string> pacmanKeys = new List<string>();
        #endregion
        #region Spawn Tiles
        [XmlArray("Spawn")]
        [XmlArrayItem("S")]
        public List<string> spawns = new List<string>();
        #endregion
        #region End Tile
        [XmlArray("End")]
        [XmlArrayItem("E")]
        public List<string> endTiles = new List<string>();
        #endregion
        #endregion
    }
}
