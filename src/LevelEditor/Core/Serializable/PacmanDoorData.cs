/*
 * Serializes a PacmanDoor: tile id TId as an element and its number as attribute N, which
 * GeneratePacmanDoor displays.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class PacmanDoorData
    {
        public string TId { get; set; }
        [XmlAttribute("N")]
        public int Number { get; set; }
    }
}
