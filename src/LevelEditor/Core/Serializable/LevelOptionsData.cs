/*
 * Serializes level options as two attributes: a full-screen flag that defaults to false and a grid
 * size kept as text.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class LevelOptionsData
    {
        [XmlAttribute]
        public bool IsForcedFullScreen { get; set; } = false;
        [XmlAttribute]
        public string GridSize { get; set; }
    }
}
