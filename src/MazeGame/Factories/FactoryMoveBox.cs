/*
 * Creates a pushable box on a floor tile. The "T" attribute is parsed by name into BoxType,
 * falling back to None when it does not parse. Normal and Explosive choose their own prefab. The
 * box is tagged, placed on the tile's x/y, scaled, and its MoveBoxMechanic is initialised with the
 * type and size. When no prefab is chosen the method returns null.
 */
using System.Xml.Linq;
using General.Extensions;
using General.Util;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryMoveBox : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _moveboxNormalPrefab = null;
        [SerializeField]
        private GameObject _moveBoxExplosivePrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion

        public MoveBoxMechanic CreateMoveBox(XElement infoElement, float size, Transform parentFloor)
        {
            string type = XmlHelper.RetrieveString(infoElement, false, "T");
            BoxType parsedType = Utility.ParseEnum<BoxType>(type, BoxType.None);

            GameObject go = null;
            switch (parsedType)
            {
                case BoxType.Normal:
                    go = Instantiate(_moveboxNormalPrefab);
                    break;
                case BoxType.Explosive:
                    go = Instantiate(_moveBoxExplosivePrefab);
                    break;
                case BoxType.None:
                    break;
                default:
                    break;
            }
            MoveBoxMechanic mb = null;
            if (go)
            {
                // The tag string is the enum member's name. Unity throws when assigning a tag that
                // is not defined in the project's tag list.
                go.tag = Tags.MoveBox.ToString();
                go.transform.SetParent(_parent);
                go.transform.position = (Vector2)parentFloor.position;
                go.transform.localScale = new Vector2(size, size);

                mb = go.GetComponent<MoveBoxMechanic>();
                // Receives the parsed type as well as the size, so one mechanic class serves both
                // prefabs.
                mb.Initialize(parsedType, size);
            }
            return mb;
        }

    }
}
