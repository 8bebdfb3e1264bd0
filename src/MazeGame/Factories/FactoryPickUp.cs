/*
 * Spawns collectables on a floor tile from XML. The "T" and "A" attributes are parsed by name into
 * PickUpType and PickUpAmount, with None as the fallback. A currency pickup is made only if its Id
 * combined with the level Id is not already recorded in UserDataManager.CoinPickupsTakenLevels.
 * Batteries are always made. A walkway also sets levelProperties.HasBridge. Anything created is
 * parented and placed on the tile.
 */
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using MazeGame.Managers;
using UnityEngine;
using General.Character;

namespace MazeGame.Factories
{
    public class FactoryPickUp : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _currencyPrefab = null;
        [SerializeField]
        private GameObject _bridgePrefab = null;
        [SerializeField]
        private GameObject _batteryPrefab = null;
        #endregion
        #region Inspectorfields Transforms
        [SerializeField]
        private Transform _parent = null;
        #endregion

        /// <summary>
        /// Set by PickupAvailble and read right after by CreatePickUp. The two calls must stay back
        /// to back, or the currency gets another pickup's combined Id.
        /// </summary>
        private string _newId = string.Empty;

        public void CreatePickUp(XElement infoElement, Transform parentFloor, LevelProperties levelProperties, TempLevelInformation temp)
        {
            PickUpType type = Utility.ParseEnum<PickUpType>(XmlHelper.RetrieveString(infoElement, false, "T"), PickUpType.None);
            PickUpAmount amount = Utility.ParseEnum<PickUpAmount>(XmlHelper.RetrieveString(infoElement, false, "A"), PickUpAmount.None);
            string id = XmlHelper.RetrieveString(infoElement, false, "Id");
            GameObject go = null;

            switch (type)
            {
                case PickUpType.Currency:
                    // The currency is built with the combined Id from _newId, not the raw "Id"
                    // attribute. The battery below gets the raw one.
                    if(PickupAvailble(id, temp.LevelId))
                    {
                        go = Instantiate(_currencyPrefab);
                        go.GetComponent<CurrencyPickUp>().Instantiate(amount, _newId);
                    }
                    break;
                case PickUpType.Battery:
                    go = Instantiate(_batteryPrefab);
                    go.GetComponent<BatteryChargeMechanic>().Initialize(amount, id);
                    break;
                case PickUpType.Walkway:
                    // Marks the level as having a bridge even before the object exists, so the
                    // flag depends only on the XML.
                    levelProperties.HasBridge = true;
                    go = Instantiate(_bridgePrefab);
                    break;
                case PickUpType.None:
                    break;
                default:
                    break;
            }

            // go stays null when the currency was already taken or the type is None or unknown.
            if (go != null)
            {
                go.transform.SetParent(_parent);
                go.transform.position = (Vector2)parentFloor.position;
                // Scale comes from levelProperties.TileSize rather than a size parameter, unlike the
                // other factories.
                go.transform.localScale = new Vector3(levelProperties.TileSize, levelProperties.TileSize);
            }

        }

        /// <summary>
        /// Joins the pickup Id and the level Id with a dash, "C1" and "L4" giving "C1-L4". It
        /// stores the result in _newId and returns false only when that string is already in the
        /// taken list.
        /// </summary>
        private bool PickupAvailble(string id, string levelId)
        {
            string finalId = id + "-" + levelId;
            _newId = finalId;

            // Creates the shared static list on first use, so the Contains check below cannot hit
            // a null list.
            if (UserDataManager.CoinPickupsTakenLevels == null)
            {
                UserDataManager.CoinPickupsTakenLevels = new System.Collections.Generic.List<string>();
            }

            if (UserDataManager.CoinPickupsTakenLevels.Contains(finalId))
            {
                return false;
            }

            return true;
        }
    }
}
