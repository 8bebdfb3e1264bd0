/*
 * Serializes a portal: Id and on flag O as attributes, tile id TId as an element, and list R with
 * each entry in an Id item.
 */
using General.Extensions;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class PortalData
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("O")]
        public bool IsOn { get; set; }
        public string TId { get; set; }
        [XmlArrayItem("Id")]
        public List<string> R { get; set; }
    }
}
