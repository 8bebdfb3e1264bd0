/*
 * Builds a wall button from an XML element. It reads the side, the linked ids and the time, and
 * looks each id up in a shared map of linked mechanics. The time picks a shoot or a timed prefab,
 * and the side decides whether it is mounted on the wall's Left or Right child. Its
 * WallButtonMechanic is then initialized with the mechanics that were found.
 */
namespace MazeGame.Factories
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using General.Extensions;
    using General.Util;
    using General.Xml;
    using MazeGame.Core;
    using UnityEngine;

    public class FactoryButton : FactoryBase
    {
        [SerializeField] 
        private GameObject _buttonTimedPrefab;

        [SerializeField]
        private GameObject _buttonShootPrefab;

        public WallButtonMechanic CreateButton(XElement infoElement, float size, Transform parentWall, Dictionary<string, ILinkedMechanicInterface> allLinkedObjects)
        {
            WallElementSide elementSide = Utility.ParseEnum(XmlHelper.RetrieveString(infoElement, false, "S"), WallElementSide.None);

            string[] linkedObjects = XmlHelper.RetrieveArrayOfElements(infoElement, "R", "Id");

            float time = XmlHelper.RetrieveFloat(infoElement, false, "T");

            List<ILinkedMechanicInterface> linkedMechanics = new List<ILinkedMechanicInterface>();

            // Ids with no entry in allLinkedObjects are skipped silently; a repeated id adds the
            // same mechanic twice.
            foreach (string objectString in linkedObjects)
            {
                ILinkedMechanicInterface linkedInterface = null;
                if (allLinkedObjects.TryGetValue(objectString, out linkedInterface))
                {
                    linkedMechanics.Add(linkedInterface);
                }
            }

            GameObject buttonGo = null;

            bool isTimer = false;

            // Times under 0.01 count as zero: e.g. 0.005 gives a shoot button with isTimer false,
            // while 2.0 gives a timed button.
            if (time < 0.01f)
            {
                isTimer = false;
                buttonGo = Instantiate(_buttonShootPrefab);
            }
            else
            {
                isTimer = true;
                buttonGo = Instantiate(_buttonTimedPrefab);
            }

            switch (elementSide)
            {
                case WallElementSide.Left:
                    // The negative X scale mirrors the button horizontally on the left side.
                    SetTransform(buttonGo, parentWall.transform.Find("Left"), -size, size);

                    break;
                case WallElementSide.Right:
                    SetTransform(buttonGo, parentWall.transform.Find("Right"), size, size);

                    break;
                // With an unknown side the button is only logged and stays unparented at its
                // instantiated transform, but it is still initialized and returned.
                case WallElementSide.None:
                    Debug.LogWarning("string side element of xml doens't match WallPuzzleElementBase enum side");

                    break;
                default:
                    Debug.LogWarning("string side element of xml doens't match switchcase");

                    break;
            }

            WallButtonMechanic buttonMechanic = buttonGo.GetComponent<WallButtonMechanic>();
            buttonMechanic.Initialize(linkedMechanics, time, size, isTimer);
            return buttonMechanic;
        }
    }
}
