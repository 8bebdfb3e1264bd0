/*
 * Serializes an enemy: movement speed S, looping flag L and damage D as attributes, and the
 * strings TId and Ns as child elements.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class EnemyData
    {
        [XmlAttribute("S")]
        public float MovementSpeed { get; set; }

        [XmlAttribute("L")]
        public bool IsLooping { get; set; }

        [XmlAttribute("D")]
        public float Damage { get; set; }

        public string TId { get; set; }
        public string Ns { get; set; }
    }
}
