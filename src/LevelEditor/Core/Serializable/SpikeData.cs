/*
 * Serializes a spike: Id, controller C, start state SS as a string and damage D as attributes;
 * tile id TId and the floats TF and TD as elements.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class SpikeData
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("C")]
        public SpikeController Controller { get; set; }
        [XmlAttribute("SS")]
        public string StartState { get; set; }
        [XmlAttribute("D")]
        public float Damage { get; set; }
        public string TId { get; set; }
        public float TF { get; set; }
        public float TD { get; set; }
    }
}
