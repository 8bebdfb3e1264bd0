/*
 * Creates a portal tile from PortalData. A copy of ResourcesManager's PortalPrefab is placed under
 * the level root at z -5, scaled, tagged PortalFloor and given PortalSettings. Create returns
 * nothing, so the caller gets no reference to the new object.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class Portal
    {
        private LevelCreationManager levelCreationManager;

        const float Z_VALUE = -5;

        public Portal()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public void Create(Vector2 spawnPosition, int size, PortalData data)
        {

            GameObject portalFloorPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.PortalPrefab);
            if (portalFloorPrefab != null)
            {
                portalFloorPrefab.transform.SetParent(levelCreationManager.LevelTransform);
                portalFloorPrefab.transform.position = new Vector3(spawnPosition.x, spawnPosition.y, Z_VALUE);
                portalFloorPrefab.transform.localScale = new Vector3(size, size, 1);
                portalFloorPrefab.tag = Tags.PortalFloor.ToString();

                PortalSettings portalFloorSettings = portalFloorPrefab.AddComponent<PortalSettings>();
                portalFloorSettings.TileId = data.TId;
                portalFloorSettings.IsOn = data.IsOn;
                // The data's R value becomes the portal's linked object ids.
                portalFloorSettings.LinkedObjectIds = data.R;
                if (!string.IsNullOrEmpty(data.Id)) {
                    portalFloorSettings.SetID(data.Id);
                }
                // Initialize runs last, after the tile id, on state, links and any saved Id are
                // set, so it sees the loaded values.
                portalFloorSettings.Initialize();
            }
        }
    }
}
