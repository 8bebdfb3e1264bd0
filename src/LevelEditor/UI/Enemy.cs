/*
 * Creates an enemy from EnemyData. A copy of ResourcesManager's EnemyPrefab is parented to the
 * level root at z -5, scaled to the tile size, tagged Enemy and given an EnemySettings component.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class Enemy
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Enemy()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(Vector2 spawnPosition, int size, EnemyData data)
        {
            GameObject enemyObject = GameObject.Instantiate(Manager<ResourcesManager>.Instance.EnemyPrefab);
            if (enemyObject != null)
            {
                enemyObject.transform.SetParent(levelCreationManager.LevelTransform);
                enemyObject.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                enemyObject.transform.localScale = new Vector3(size, size, 1);
                enemyObject.tag = Tags.Enemy.ToString();

                // The component is added here rather than looked up. It receives Ns, movement
                // speed, tile id, looping and damage from the data; no Id is copied.
                EnemySettings enemy = enemyObject.AddComponent<EnemySettings>();
                enemy.Data.Ns = data.Ns;
                enemy.Data.MovementSpeed = data.MovementSpeed;
                enemy.Data.TId = data.TId;
                enemy.Data.IsLooping = data.IsLooping;
                enemy.Data.Damage = data.Damage;

            }

            return enemyObject;
        }
    }
}
