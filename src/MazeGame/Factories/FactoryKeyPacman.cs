/*
 * Places a key-pacman prefab on a floor tile's x/y, under _parent and scaled to the tile size.
 * Unlike the other factories it derives straight from MonoBehaviour, reads no XML and returns
 * nothing, so the caller gets no handle to the object.
 */
using MazeGame.Core;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryKeyPacman : MonoBehaviour
    {

        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _keyPacmanPrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion


        public void CreateKeyPacman(float size, Transform parentFloor)
        {
            GameObject go = Instantiate(_keyPacmanPrefab);
            go.transform.SetParent(_parent);
            go.transform.position = (Vector2)parentFloor.position;
            go.transform.localScale = new Vector2(size, size);
        }
    }
}
