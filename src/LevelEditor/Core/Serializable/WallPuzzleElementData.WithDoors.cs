/*
 * Groups a level's wall-mounted puzzle elements (turrets, switches, buttons and doors) into XML
 * arrays named after each element type, each starting as an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LevelEditor.Core.Serializable
{
    public class WallPuzzleElementData
    {
        #region Turrets
        [XmlArray("Turret")]
        [XmlArrayItem(Type = typeof(TurretData))]
        public List<TurretData> Turrets = new List<TurretData>();
        #endregion
        #region Wall Switches
        #region Switches
        /// <summary>
        /// The array is named Switch although the field is Switchs; only the attribute name appears
        /// in the file.
        /// </summary>
        [XmlArray("Switch")]
        [XmlArrayItem(Type = typeof(SwitchData))]
        public List<SwitchData> Switchs = new List<SwitchData>();
        #endregion
        #region Buttons
        [XmlArray("Button")]
        [XmlArrayItem(Type = typeof(ButtonData))]
        public List<ButtonData> Buttons = new List<ButtonData>();
        #endregion
        #endregion
        #region Doors
        [XmlArray("Door")]
        [XmlArrayItem(Type = typeof(DoorData))]
        public List<DoorData> Doors = new List<DoorData>();
        #endregion
    }
}
