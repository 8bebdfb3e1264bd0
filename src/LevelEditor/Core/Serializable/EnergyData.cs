/*
 * Serializes energy values as attributes named after the properties: integer Total plus floats
 * Three and Two, which default to 0.
 */
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class EnergyData
    {
        [XmlAttribute]
        public int Total { get; set; }
        [XmlAttribute]
        public float Three { get; set; } = 0;
        [XmlAttribute]
        public float Two { get; set; } = 0;
    }
}
