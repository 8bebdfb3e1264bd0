/*
 * Creates a number tile from NumberData. The constructor loads the NumberMechanic prefab once.
 * Create instantiates it under the level root at z -5, scales it to the tile size and tags it
 * NumberFloor.
 */
using LevelEditor.Managers;
using LevelEditor.Core.Serializable;
using UnityEngine;
using General.Extensions;
using LevelEditor.Core.LevelObjects;

namespace LevelEditor.UI
{
    public class Number
    {
        private GameObject numberPrefab;


        const float Z_VALUE = -5;


        public Number()
        {
            numberPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/NumberMechanic");
        }


        public GameObject Create(Vector2 spawnPosition, int size, NumberData data)
        {
            GameObject numberFloor = GameObject.Instantiate(numberPrefab);
            if (numberFloor != null)
            {
                numberFloor.transform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                numberFloor.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                numberFloor.transform.localScale = new Vector3(size, size, 1);
                numberFloor.tag = Tags.NumberFloor.ToString();

                // The prefab must already carry NumberSettings. The number is stored in Data and
                // also passed to SetNumber, after the tile id is set.
                NumberSettings settings = numberFloor.GetComponent<NumberSettings>();
                settings.Data.Number = data.Number;
                settings.Data.TId = data.TId;
                settings.SetNumber(data.Number);

            }

            return numberFloor;
        }
    }
}
