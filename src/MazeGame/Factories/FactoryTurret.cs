/*
 * Builds a wall turret from an XML element by reading its settings, instantiating the turret
 * prefab, placing it on the left or right side of the given wall and parenting it there. It then
 * hands the settings to the prefab's WallTurretMechanic, which is returned to the caller.
 */
using UnityEngine;
using System.Xml.Linq;
using General.Util;
using General.Extensions;
using General.Xml;
using MazeGame.Core;
namespace MazeGame.Factories
{
    public class FactoryTurret : FactoryBase
    {
        [SerializeField] private GameObject _turretPrefab;

        public WallTurretMechanic CreateTurret(XElement infoElement, LevelProperties levelProperties, Transform parentWall)
        {
            var id = infoElement.RetrieveString(false, "Id");
            var isOn = infoElement.RetrieveBoolean(false, "O");
            var fireRate = infoElement.RetrieveFloat(true, "FR");
            var startTimeOffset = infoElement.RetrieveFloat(false, "SO");
            var bulletSpeed = infoElement.RetrieveFloat(true, "BS");
            var side = Utility.ParseEnum<WallElementSide>(infoElement.RetrieveString(false, "S"), WallElementSide.None);
            var damage = infoElement.RetrieveFloat(false, "D");

            var obj = Instantiate(_turretPrefab);
            // Only Left and Right place the object, and they differ only in the wall child looked
            // up by name and the sign of the first size argument. None and any other value just
            // log a warning, leaving the prefab's own transform.
            switch (side)
            {
                case WallElementSide.Left:
                    SetTransform(obj, parentWall.transform.Find("Left"), -levelProperties.TileSize, levelProperties.TileSize);
                    break;
                case WallElementSide.Right:
                    SetTransform(obj, parentWall.transform.Find("Right"), levelProperties.TileSize, levelProperties.TileSize);
                    break;
                case WallElementSide.None:
                    Debug.LogWarning("string side element of xml doens't match WallPuzzleElementBase enum side");
                    break;
                default:
                    Debug.LogWarning("string side element of xml doens't match switchcase");
                    break;
            }

            // Parenting to the wall happens after placement in every branch, including the warning
            // ones.
            obj.transform.SetParent(parentWall);

            // The prefab must carry a WallTurretMechanic; otherwise GetComponent yields null and
            // the Initialize call fails.
            var turretMechanic = obj.GetComponent<WallTurretMechanic>();
            turretMechanic.Initialize(fireRate, isOn, startTimeOffset, bulletSpeed, id, damage);

            return turretMechanic;
        }
    }
}
