/*
 * Root of a saved level, written as a Maze element. It holds energy, metadata and options, wall
 * data under Ws, and floor and wall puzzle elements under FEs and WEs. It also holds string lists
 * of floors and joints and a list of pick-ups.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot("Maze")]
    public class LevelSerializable : SerializableBase
    {
        [XmlElement]
        public EnergyData EnergyData;
        [XmlElement]
        public MetaData MetaData;
        [XmlElement]
        public LevelOptionsData LevelOptionsData;
        [XmlElement("Ws")]
        public WallData Walls;
        [XmlElement("FEs")]
        public FloorPuzzleElementData FloorElements;
        [XmlElement("WEs")]
        public WallPuzzleElementData WallElements;
        [XmlArray("Fs")]
        [XmlArrayItem("F")]
        public List<string> Floors = new List<string>();
        [XmlArray("JsH")]
        [XmlArrayItem("J")]
        public List<string> JointsHorizontal = new List<string>();
        [XmlArray("JsV")]
        [XmlArrayItem("J")]
        public List<string> JointsVertical = new List<string>();
        /// <summary>
        /// No item name is given, so each pick-up is written under the default element name for its
        /// type.
        /// </summary>
        [XmlArray("Ps")]
        public List<PickUpData> PickUps = new List<PickUpData>();

        /// <summary>
        /// Builds a serializer for this type on each call and leaves file placement to
        /// SerializableBase.Save.
        /// </summary>
        public void Save(string filename)
        {
            Save(filename, new XmlSerializer(typeof(LevelSerializable)));
        }
    }
}
