/*
 * Creates a rotator tile from RotatorData. A copy of ResourcesManager's RotatorPrefab is placed
 * under the level root at z -5, scaled to the tile size and tagged RotatorFloor. It then gets a
 * RotatorSettings holding the saved tile id and turning direction.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class Rotator
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Rotator()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }


        public GameObject Create(Vector2 spawnPosition, int size, RotatorData data)
        {
            GameObject rotator = GameObject.Instantiate(Manager<ResourcesManager>.Instance.RotatorPrefab);
            if (rotator != null)
            {
                rotator.transform.SetParent(levelCreationManager.LevelTransform);
                rotator.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                rotator.transform.localScale = new Vector3(size, size, 1);
                rotator.tag = Tags.RotatorFloor.ToString();

                // The component is added here, so the prefab need not carry one.
                RotatorSettings settings = rotator.AddComponent<RotatorSettings>();
                settings.TileId = data.TId;
                settings.Clockwise = data.Clockwise;
                // An empty or null Id leaves the Id that RotatorSettings starts with.
                if (!string.IsNullOrEmpty(data.Id)) {
                    settings.Id = data.Id;
                }

            }

            return rotator;
        }
    }
}
