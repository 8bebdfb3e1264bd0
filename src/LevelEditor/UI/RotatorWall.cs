/*
 * Creates a rotator on a wall from RotatorWallData, using ResourcesManager's WallRotatorPrefab.
 * The copy is parented to the level root, rotated as given, scaled and tagged RotatorWall.
 */
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;
using General.Extensions;

namespace LevelEditor.UI
{
    public class RotatorWall
    {
        private LevelCreationManager levelCreationManager;

        public RotatorWall()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }


        /// <summary>
        /// Returns the new RotatorWallSettings rather than the GameObject. The z of position is
        /// replaced by -5.
        /// </summary>
        public RotatorWallSettings Create(Vector3 position, Quaternion rotation, int size, RotatorWallData data)
        {
            GameObject rotatorWall = GameObject.Instantiate(Manager<ResourcesManager>.Instance.WallRotatorPrefab);
            rotatorWall.transform.SetParent(levelCreationManager.LevelTransform);
            rotatorWall.transform.position = new Vector3(position.x, position.y, -5);
            rotatorWall.transform.rotation = rotation;
            rotatorWall.transform.localScale = new Vector3(size, size, 1);
            rotatorWall.tag = Tags.RotatorWall.ToString();

            RotatorWallSettings settings = rotatorWall.AddComponent<RotatorWallSettings>();
            settings.WallId = data.WId;
            // An empty or null Id leaves the component's starting Id.
            if (!string.IsNullOrEmpty(data.Id)) {
                settings.Id = data.Id;
            }
            return settings;
        }
    }
}
