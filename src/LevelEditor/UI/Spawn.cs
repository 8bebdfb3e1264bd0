/*
 * Places the player's start tile. The constructor loads the Spawn prefab once. Create instantiates
 * it, adds SpawnSettings, puts it under the level root at z -5, scales it to the tile size and
 * tags it Player.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;


namespace LevelEditor.UI
{
    public class Spawn
    {
        private LevelCreationManager levelCreationManager;
        private GameObject spawnPrefab;

        const float Z_VALUE = -5;


        public Spawn()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
            spawnPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/Spawn");
        }


        public GameObject Create(Vector2 spawnPosition, string id, int size)
        {
            SpawnSettings spawn = GameObject.Instantiate(spawnPrefab).AddComponent<SpawnSettings>();

            spawn.transform.SetParent(levelCreationManager.LevelTransform);
            spawn.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
            spawn.transform.localScale = new Vector3(size, size, 1);
            spawn.tag = Tags.Player.ToString();
            // The id is assigned as given, with no empty check.
            spawn.Id = id;
            
            return spawn.gameObject;
        }
    }
}
