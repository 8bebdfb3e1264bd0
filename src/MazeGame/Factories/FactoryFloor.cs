/*
 * Builds one floor tile of a grid level from an integer type code and places it in world space.
 * CreateFloor casts the code to FloorType, gets an instance from the matching spawn method, then
 * scales, parents and moves it to the centre of its grid cell and hands size and type to the
 * tile's FloorBaseMechanic. Drain tiles also get a random quarter-turn rotation and a random
 * sprite, and their DrainTileMechanic is appended to the caller's list, so that list gathers the
 * drain tiles across calls. A None or unknown code creates nothing and null is returned.
 */
using System.Collections.Generic;
using General.Extensions;
using MazeGame.Core;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryFloor : FactoryBase
    {
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _floorNormalPrefab = null;
        [SerializeField]
        private GameObject _floorIcePrefab = null;
        [SerializeField]
        private GameObject _floorBreakablePrefab = null;
        [SerializeField]
        private GameObject _floorDrainPrefab = null;
        #endregion
        /// <summary>
        /// Pool of drain looks. The chosen index is stored on the tile as DrainVersion, so the
        /// order of this array is what that number refers to. It must hold at least one sprite when
        /// a drain tile is created, because the chosen index is used to read from it.
        /// </summary>
        [SerializeField]
        private Sprite[] _drainSprites;

        /// <summary>
        /// Returns null for FloorType.None and for codes outside the enum. For a drain tile,
        /// drainTiles must be non-null because the tile's mechanic is added to it.
        /// </summary>
        public GameObject CreateFloor(int type, int column, int row, float size, List<DrainTileMechanic> drainTiles)
        {
            GameObject floor = null;
            // Centre of cell (column,row): with column 2, row 0, size 1, Left -4 and Bottom -3, x
            // = 2 + 0.5 - 4 = -1.5 and y = 0 + 0.5 - 3 = -2.5.
            Vector3 position = new Vector3((column * size) + size / 2 + LayoutManager.Instance.LevelBounds.Left, (row * size) + size / 2 + LayoutManager.Instance.LevelBounds.Bottom, 0);
            FloorType myType = (FloorType)type;
            switch (myType)
            {
                case FloorType.Normal:
                    floor = SpawnFloorNormal();
                    break;
                case FloorType.Ice:
                    floor = SpawnFloorIce();
                    break;
                case FloorType.Breakable:
                    floor = SpawnFloorBreakable();
                    break;
                case FloorType.Drain:
                    floor = SpawnFloorDrain(drainTiles);
                    break;
                case FloorType.None:
                    break;
                // Reached for integers that match no FloorType member, since any int can be cast
                // to the enum.
                default:
                    Debug.LogWarning("string xml doesn't match floorBase enum Type " + column + ", " + row);
                    break;
            }
            // Unity's implicit bool on GameObject is false when the reference is null, so the None
            // and unknown cases skip all setup.
            if (floor)
            {
                // Scale is set before SetParent, which by default keeps the world pose, so the
                // tile keeps a world size of size whatever the parent's scale. The world position
                // is assigned after parenting.
                floor.transform.localScale = new Vector2(size, size);
                floor.transform.SetParent(_parent);
                floor.transform.position = position;
                // Each floor prefab must carry a FloorBaseMechanic, or GetComponent returns null
                // and this call throws.
                floor.GetComponent<FloorBaseMechanic>().Initialize(size, myType);
            }
            return floor;

        }

        private GameObject SpawnFloorNormal()
        {
            return Instantiate(_floorNormalPrefab);
        }

        private GameObject SpawnFloorBreakable()
        {
            return Instantiate(_floorBreakablePrefab);
        }

        /// <summary>
        /// Adds the new tile's mechanic to the shared list as a side effect, before the shared
        /// setup in CreateFloor runs.
        /// </summary>
        private GameObject SpawnFloorDrain(List<DrainTileMechanic> drainTiles)
        {
            GameObject drainFloor = Instantiate(_floorDrainPrefab);
            drainTiles.Add(SetRandomAppearanceOfDrainTile(drainFloor));
            return drainFloor;
        }

        private DrainTileMechanic SetRandomAppearanceOfDrainTile(GameObject go)
        {
            // Four quarter turns about the z axis, the only axis that matters for a 2D sprite.
            Vector3[] rotationArray = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, 180), new Vector3(0, 0, 270) };

            // The int overload of Random.Range excludes its upper bound, so the index is 0 to 3
            // here and 0 to length-1 for the sprites.
            Vector3 randomRotation = rotationArray[Random.Range(0, rotationArray.Length)];
            int randomSprite = Random.Range(0, _drainSprites.Length);
            DrainTileMechanic drainTile = go.GetComponent<DrainTileMechanic>();
            drainTile.DrainVersion = randomSprite;
            // The sprite lives on the first child, so rotating the root below turns the sprite
            // with it.
            go.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = _drainSprites[randomSprite];
            go.transform.rotation = Quaternion.Euler(randomRotation);
            return drainTile;
        
        }

        private GameObject SpawnFloorIce()
        {
            return Instantiate(_floorIcePrefab);
        }
    }
}
