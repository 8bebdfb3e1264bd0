/*
 * Serializes a wall button: side S and timer T as attributes, wall id WId as an element, and list
 * R with each entry in an Id item.
 */
using General.Extensions;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class ButtonData
    {
        [XmlAttribute("S")]
        public WallElementSide Side { get; set; }
        public string WId { get; set; }
        [XmlAttribute("T")]
        public float Timer { get; set; }
        [XmlArrayItem("Id")]
        public List<string> R { get; set; }
    }
}
