/*
 * Spawns a spike floor on a tile from XML. It reads an Id, two timer values ("TF" and "TD"), a
 * starting state ("SS") and a controller ("C"), with both names parsed into enums and falling back
 * to None. It also reads a damage value ("D"). All of these go to SpikeMechanic.Initialize, and
 * the mechanic is returned.
 */
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactorySpikeFloor : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _spikeFloorPrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion

        public SpikeMechanic CreateSpikeFloor(XElement infoElement, float size, Transform parentFloor)
        {
            string id = XmlHelper.RetrieveString(infoElement, false, "Id");
            // TF becomes timerIn and TD becomes timerOut in the Initialize call below.
            float timerIn = XmlHelper.RetrieveFloat(infoElement, true, "TF");
            float timerOut = XmlHelper.RetrieveFloat(infoElement, true, "TD");

            string stateString = XmlHelper.RetrieveString(infoElement, false, "SS");
            SpikeState startingState = Utility.ParseEnum<SpikeState>(stateString, SpikeState.None);

            string controllerString = XmlHelper.RetrieveString(infoElement, false, "C");
            SpikeController controller = Utility.ParseEnum<SpikeController>(controllerString, SpikeController.None);

            float damage = XmlHelper.RetrieveFloat(infoElement, false, "D");

            GameObject go = Instantiate(_spikeFloorPrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);
            SpikeMechanic sm = go.GetComponent<SpikeMechanic>();
            // Argument order differs from the read order: state first, then Id, the two timers,
            // controller and damage.
            sm.Initialize(startingState, id, timerIn, timerOut, controller, damage);
            return sm;
        }
    }
}
