/*
 * XML form of a switch, written with root element "I". Side is written as attribute "S", WId as a
 * child element, and R as a list of "Id" items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using General.Extensions;
using LevelEditor.Core.LevelObjects;

namespace LevelEditor.Core.Serializable
{
	[XmlRoot(ElementName = "I")]
	public class SwitchData
	{
		#region Public Properties

		#region Attributes...

		[XmlAttribute("S")]
		public WallElementSide Side { get; set; }

		public string WId { get; set; }

		#endregion

		#region Nodes...

		/// <summary>
		/// Each string in R is written as its own "Id" element inside an "R" element.
		/// </summary>
		[XmlArrayItem("Id")]
		public List<string> R { get; set; }

		#endregion

		#endregion
	}
}
