/*
 * Creates a key from KeyData using a copy of ResourcesManager's KeyPrefab. The copy is placed
 * under the level root at z -5, scaled to the tile size and tagged Key.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class Key
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Key()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(Vector2 spawnPosition, int size, KeyData data)
        {
            GameObject keyObject = GameObject.Instantiate(Manager<ResourcesManager>.Instance.KeyPrefab);
            if (keyObject != null)
            {
                keyObject.transform.SetParent(levelCreationManager.LevelTransform);
                keyObject.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                keyObject.transform.localScale = new Vector3(size, size, 1);
                keyObject.tag = Tags.Key.ToString();

                // This uses GetComponent, not AddComponent, so the prefab must already carry
                // KeySettings. Only the tile id and colour are copied into it.
                KeySettings key = keyObject.GetComponent<KeySettings>();
                key.Data.TId = data.TId;
                key.Data.Color = data.Color;
                
            }

            return keyObject;
        }
    }
}
