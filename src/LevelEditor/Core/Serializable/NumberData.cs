/*
 * Serializes a number tile: integer N as an attribute and tile id TId as an element.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class NumberData
    {
        [XmlAttribute("N")]
        public int Number;
        public string TId;
    }
}
