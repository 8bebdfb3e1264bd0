/*
 * Serializes a battery as an element holding only its tile id TId.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class BatteryData
    {
        public string TId { get; set; }
    }
}
