/*
 * XML form of a turret, written with root element "I". Id, Side, IsOn, StartOffset and Damage are
 * written as the short attributes "Id", "S", "O", "SO" and "D".
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    [XmlRoot(ElementName = "I")]
    public class TurretData
    {
        #region Public Properties

        #region Attributes...

        [XmlAttribute("Id")]
        public string Id
        {
            get;
            set;
        }

        [XmlAttribute("S")]
        public WallElementSide Side
        {
            get;
            set;
        }

        [XmlAttribute("O")]
        public bool IsOn
        {
            get;
            set;
        }

        [XmlAttribute("SO")]
        public float StartOffset
        {
            get;
            set;
        }

        [XmlAttribute("D")]
        public float Damage
        {
            get;
            set;
        }

        /// <summary>
        /// WId, FR and BS have no attribute mark, so XmlSerializer writes them as child elements
        /// named after each property.
        /// </summary>
        public string WId
        {
            get;
            set;
        }

        public float FR
        {
            get;
            set;
        }

        public float BS
        {
            get;
            set;
        }

        #endregion

        #endregion
    }
}
