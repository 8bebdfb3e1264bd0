/*
 * Creates a direction tile from DirectionData. A copy of ResourcesManager's DirectionPrefab is
 * placed under the level root at z -5, scaled to the tile size and tagged DirectionFloor. It then
 * gets a DirectionSettings component holding the saved values.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.UI
{
    public class Direction
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Direction()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(Vector2 spawnPosition, int size, DirectionData data)
        {
            GameObject directionPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.DirectionPrefab);
            if (directionPrefab != null)
            {
                directionPrefab.transform.SetParent(levelCreationManager.LevelTransform);
                directionPrefab.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                directionPrefab.transform.localScale = new Vector3(size, size, 1);
                // Collider size is in local units, so it spans 0.9 of the tile in each axis, e.g.
                // 1.8 world units for size 2.
                directionPrefab.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
                directionPrefab.tag = Tags.DirectionFloor.ToString();

                DirectionSettings settings = directionPrefab.AddComponent<DirectionSettings>();
                settings.Data.TId = data.TId;
                settings.Data.StartDirection = data.StartDirection;
                settings.Data.Clockwise = data.Clockwise;
                // An empty or null Id leaves whatever Id DirectionSettings starts with.
                if (!string.IsNullOrEmpty(data.Id))
                {
                    settings.Data.Id = data.Id;
                }

            }

            return directionPrefab;
        }
    }
}
