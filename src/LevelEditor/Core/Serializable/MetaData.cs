/*
 * Serializes level metadata as attributes: XML version string, integer level version, designer as
 * an enum name, and the date as plain text.
 */
using General.Extensions;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class MetaData
    {
        [XmlAttribute]
        public string XmlVersion { get; set; }
        [XmlAttribute]
        public int LevelVersion { get; set; }
        [XmlAttribute]
        public Designer Designer { get; set; }
        [XmlAttribute]
        public string Date { get; set; }
    }

}
