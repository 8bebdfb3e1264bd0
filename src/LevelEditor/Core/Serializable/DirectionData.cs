/*
 * Serializes a floor direction: Id, Clockwise flag C and starting direction SD as attributes, with
 * tile id TId as a child element.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class DirectionData
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("C")]
        public bool Clockwise { get; set; }
        [XmlAttribute("SD")]
        public DirectionOrientation StartDirection { get; set; }
        public string TId { get; set; }
    }


}
