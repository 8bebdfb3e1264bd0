/*
 * Places the level's finish tile. The constructor loads the EndFloor prefab once. Create
 * instantiates it, adds EndSettings, puts it under the level root at z -5, scales it to the tile
 * size and tags it Finish.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class End
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;
        private GameObject endPrefab;

        public End()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
            endPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/EndFloor");
        }

        public GameObject Create(Vector2 spawnPosition, string id, int size)
        {
            EndSettings endFloor = GameObject.Instantiate(endPrefab).AddComponent<EndSettings>();

            endFloor.transform.SetParent(levelCreationManager.LevelTransform);
            endFloor.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
            endFloor.transform.localScale = new Vector3(size, size,1);
            endFloor.tag = Tags.Finish.ToString();
            // The id is assigned as given, with no empty check.
            endFloor.Id = id;
            
            return endFloor.gameObject;
        }
    }
}
