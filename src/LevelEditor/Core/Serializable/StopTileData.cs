/*
 * Serializes a stop tile as an element holding only its tile id TId.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class StopTileData
    {
        public string TId { get; set; }
    }
}
