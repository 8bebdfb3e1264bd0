/*
 * Serializes a pressure plate box: tile id TId and list R, each entry written as an Id item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class PressurePlateBoxData
    {
        public string TId { get; set; }
        [XmlArrayItem("Id")]
        public List<string> R { get; set; }
    }
}
