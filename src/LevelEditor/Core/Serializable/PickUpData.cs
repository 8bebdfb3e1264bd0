/*
 * Serializes a pick-up: tile id TId as an element, and type T, amount A and Id as attributes, with
 * type and amount written as enum names.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class PickUpData
    {
        public string TId { get; set; }
        [XmlAttribute("T")]
        public PickUpType Type { get; set; }
        [XmlAttribute("A")]
        public PickUpAmount Amount { get; set; }
        [XmlAttribute("Id")]
        public string Id { get; set; }
    }
}
