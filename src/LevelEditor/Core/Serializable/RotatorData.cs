/*
 * Serializes a floor rotator: Id and Clockwise flag C as attributes, with tile id TId as a child
 * element.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class RotatorData
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("C")]
        public bool Clockwise { get; set; }
        public string TId { get; set; }
    }


}
