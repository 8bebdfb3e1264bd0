/*
 * Creates a pick-up from PickUpData, choosing among ResourcesManager's currency, battery and
 * walkway prefabs by the data's Type. The copy is placed under the level root at z -5, scaled to
 * the tile size and tagged PickUp. It then gets a PickUpSettings holding the saved amount, tile
 * id, type and Id.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using System;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class PickUp
    {
        private LevelCreationManager levelCreationManager;

        public PickUp()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(Vector2 spawnPosition, int size, PickUpData data)
        {
            PickUpType type = data.Type;
            GameObject pickUpPrefab = null;

            // A type other than these three leaves pickUpPrefab null, so nothing is created and
            // Create returns null. Callers need to expect that.
            switch (type)
            {
                case PickUpType.Currency:

                    pickUpPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.CurrencyPickUpPrefab);
                    break;
                case PickUpType.Battery:

                    pickUpPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.BatteryPickUpPrefab);
                    break;
                case PickUpType.Walkway:
                    pickUpPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.WalkwayPickUpPrefab);
                    break;

            }

            if (pickUpPrefab != null)
            {
                Transform pickupTransform = pickUpPrefab.transform;

                pickupTransform.SetParent(levelCreationManager.LevelTransform);
                pickupTransform.position = new Vector3(spawnPosition.x, spawnPosition.y, -5);
                pickupTransform.localScale = new Vector3(size, size, 1);
                pickUpPrefab.tag = Tags.PickUp.ToString();

                PickUpSettings settings = pickUpPrefab.AddComponent<PickUpSettings>();
                settings.Data.Amount = data.Amount;
                settings.Data.TId = data.TId;
                settings.Data.Type = data.Type;
                // An empty or null Id leaves the Id that PickUpSettings starts with.
                if (!string.IsNullOrEmpty(data.Id)) {
                    settings.Data.Id = data.Id;
                }

            }

            return pickUpPrefab;
        }
    }
}
