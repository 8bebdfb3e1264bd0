/*
 * Creates a tutorial object over a floor tile: parses its type from XML, instantiates the prefab
 * under a configured parent, copies the floor's position and size, then initializes and returns
 * its TutorialMechanic.
 */
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using UnityEngine;
namespace MazeGame.Factories
{
    public class FactoryTutorial : FactoryBase
    {
        [SerializeField] private GameObject _tutorialPrefab;
        [SerializeField] private Transform _parent;

        public TutorialMechanic CreateTutorial(XElement infoElement, float size, Transform parentFloor)
        {
            var tutorialType = Utility.ParseEnum<TutorialType>(infoElement.RetrieveString(false, "T"), TutorialType.None);

            // Create the object.
            var obj = Instantiate(_tutorialPrefab);
            // Adjust the parent and position + scale.
            obj.transform.SetParent(_parent);
            // The Vector2 cast drops the floor's z, so the object sits at z 0.
            obj.transform.position = (Vector2)parentFloor.position;
            // The Vector2 converts to a Vector3 with a z scale of 0.
            obj.transform.localScale = new Vector2(size, size);

            var tutorialMechanic = obj.GetComponent<TutorialMechanic>();
            tutorialMechanic.Initialize(tutorialType);

            return tutorialMechanic;
        }
    }
}
