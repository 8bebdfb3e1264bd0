/*
 * Serializes a movable box: tile id TId as an element and box type as attribute T.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class MoveBoxData
    {
        public string TId { get; set; }
        [XmlAttribute("T")]
        public BoxType Type { get; set; }
    }
}
