using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    /// <summary>
    /// Places a spike tile on z -5, scaled to the cell size.
    /// </summary>
    public class Spike
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Spike()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(Vector2 spawnPosition, int size, SpikeData data)
        {
            GameObject floorPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.SpikePrefab);
            if (floorPrefab != null)
            {
                floorPrefab.transform.SetParent(levelCreationManager.LevelTransform);
                floorPrefab.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                floorPrefab.transform.localScale = new Vector3(size, size, 1);
                floorPrefab.tag = Tags.SpikeFloor.ToString();

                SpikeSettings spike = floorPrefab.AddComponent<SpikeSettings>();
                // Damage, TD, TF, StartState and Controller go through Initialize. TId and Id are
                // set only after it runs.
                spike.Initialize(data.Damage, data.TD, data.TF, data.StartState, data.Controller);
                spike.Data.TId = data.TId;
                // A null or empty Id keeps the default Id of the spike data.
                if (!string.IsNullOrEmpty(data.Id)) {
                    spike.Data.Id = data.Id;
                }
            }

            return floorPrefab;
        }
    }
}
