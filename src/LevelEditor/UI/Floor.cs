/*
 * Creates one grid floor tile, always of type Normal, from ResourcesManager's FloorNormalPrefab,
 * and records its column and row in a new FloorSettings.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class Floor
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -1;

        public bool IsSelected { get; set; }

        public Floor()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(int column, int row, int size, Vector3 startOffset)
        {
            GameObject floorPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.FloorNormalPrefab);
            if (floorPrefab != null)
            {
                floorPrefab.transform.SetParent(levelCreationManager.LevelTransform);
                // Places the tile at the centre of its cell. For example, startOffset (-4, -3),
                // column 2, row 1 and size 2 give (1, 0), at z 0.
                floorPrefab.transform.position = new Vector3(startOffset.x + column * size + size / 2f, startOffset.y + row * size + size / 2f, 0);
                floorPrefab.transform.localScale = new Vector3(size, size, 1);

                FloorSettings floor = floorPrefab.AddComponent<FloorSettings>();
                floor.Initialize(FloorType.Normal, column, row);

            }

            return floorPrefab;
        }
    }
}
