/*
 * Serializes a door: wall id WId as an element; Id, closed flag C and integer color Col as
 * attributes.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class DoorData
    {
        public string WId { get; set; }
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("C")]
        public bool IsClosed { get; set; }
        [XmlAttribute("Col")]
        public int Color { get; set; }
    }
}
