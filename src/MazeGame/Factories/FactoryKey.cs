/*
 * Spawns a normal key on a floor tile from its XML element. The integer attribute "Col" is cast to
 * KeyColor. That colour picks one of four sprites for the key's first child renderer and is passed
 * to KeyNormalMechanic.Initialize. The mechanic is returned so the caller can keep track of the
 * key.
 */
using System.Xml.Linq;
using General.Extensions;
using General.Xml;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryKey : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _keyNormalPrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion

        #region Inspectorfields Sprites
        [SerializeField]
        private Sprite _ColorA = null;
        [SerializeField]
        private Sprite _ColorB = null;
        [SerializeField]
        private Sprite _ColorC = null;
        [SerializeField]
        private Sprite _ColorD = null;
        #endregion

        public KeyNormalMechanic CreateKeyNormal(XElement infoElement, float size, Transform parentFloor)
        {
            // Any integer is accepted by the cast. A value outside A–D still reaches Initialize,
            // but the sprite switch leaves the prefab's own sprite in place.
            KeyColor colorToBe = (KeyColor)XmlHelper.RetrieveInteger(infoElement, false, "Col");

            GameObject go = Instantiate(_keyNormalPrefab);
            go.transform.SetParent(_parent);
            // The cast to Vector2 drops the floor's z, so the key lands at z 0 over the tile.
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);

            SetCorrectColorSprite(go.transform.GetChild(0).GetComponent<SpriteRenderer>(), colorToBe);

            KeyNormalMechanic keyMechanic = go.GetComponent<KeyNormalMechanic>();
            keyMechanic.Initialize(colorToBe);

            return keyMechanic;
        }

        private void SetCorrectColorSprite(SpriteRenderer spriteRenderer, KeyColor color)
        {
            switch (color)
            {
                case KeyColor.A:
                    spriteRenderer.sprite = _ColorA;
                    break;
                case KeyColor.B:
                    spriteRenderer.sprite = _ColorB;
                    break;
                case KeyColor.C:
                    spriteRenderer.sprite = _ColorC;
                    break;

                case KeyColor.D:
                    spriteRenderer.sprite = _ColorD;
                    break;
                default:
                    break;
            }
        }
    }
}
