/*
 * Creates a door on a wall from DoorData, using the Door prefab the constructor loads once. The
 * placed object is parented to the level root, rotated as given and filled with the saved state.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;


namespace LevelEditor.UI
{
    public class Door
    {
        private GameObject doorPrefab;

        public Door()
        {
            doorPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/Door");
        }


        public GameObject Create(Vector3 position, Quaternion rotation, int size, DoorData data)
        {
            // This uses GetComponent, not AddComponent, so the prefab itself must carry
            // DoorSettings.
            DoorSettings door = GameObject.Instantiate(doorPrefab).GetComponent<DoorSettings>();
            if (door)
            {
                door.transform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
                // Only x and y of position are used; z is always -5.
                door.transform.position = new Vector3(position.x, position.y, -5);
                door.transform.rotation = rotation;
                door.transform.localScale = new Vector3(size, size, 1);
                door.tag = Tags.Door.ToString();
                door.Data.IsClosed = data.IsClosed;
                door.Data.WId = data.WId;
                door.Data.Color = data.Color;
                if (!string.IsNullOrEmpty(data.Id))
                {
                    door.Data.Id = data.Id;
                }
            }
            return door.gameObject;
        }
    }
}
