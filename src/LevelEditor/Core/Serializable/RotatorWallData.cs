/*
 * Serializes a rotator wall: Id as an attribute and wall id WId, a public field, as an element.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class RotatorWallData
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        public string WId;
    }
}
