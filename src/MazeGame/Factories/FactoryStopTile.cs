/*
 * Places a stop-tile prefab on a floor tile's x/y, parented and scaled to the tile size. The XML
 * element is accepted but not read.
 */
using System.Xml.Linq;
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryStopTile : FactoryBase
    {
        [SerializeField]
        private GameObject _stopTilePrefab = null;
        [SerializeField]
        private Transform _parent = null;

        public void CreateStopTile(XElement xElement, float size, Transform parentFloor)
        {
            GameObject go = Instantiate(_stopTilePrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);
        }
    }
}
