/*
 * Serializes a key: integer color as attribute Col and tile id TId, a public field, as an element.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class KeyData
    {
        [XmlAttribute("Col")]
        public int Color { get; set; }        
        public string TId;
    }
}
