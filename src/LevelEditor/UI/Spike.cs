/*
 * Creates a spike tile from SpikeData using a copy of ResourcesManager's SpikePrefab. The copy is
 * placed under the level root at z -5, scaled to the tile size and tagged SpikeFloor.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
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
            GameObject spikeObject = GameObject.Instantiate(Manager<ResourcesManager>.Instance.SpikePrefab);
            if (spikeObject != null)
            {
                spikeObject.transform.SetParent(levelCreationManager.LevelTransform);
                spikeObject.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                spikeObject.transform.localScale = new Vector3(size, size, 1);
                spikeObject.tag = Tags.SpikeFloor.ToString();

                SpikeSettings spike = spikeObject.AddComponent<SpikeSettings>();
                // Initialize receives the damage, TD, TF, start state and controller from the
                // data. The tile id and any non-empty Id are set on Data only after it returns.
                spike.Initialize(data.Damage, data.TD, data.TF, data.StartState, data.Controller);
                spike.Data.TId = data.TId;
                if (!string.IsNullOrEmpty(data.Id)) {
                    spike.Data.Id = data.Id;
                }
            }

            return spikeObject;
        }
    }
}
