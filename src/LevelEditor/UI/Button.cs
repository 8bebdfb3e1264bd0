/*
 * Builds a wall button from ButtonData. The constructor loads the ButtonWall prefab once. Each
 * Create call instantiates it, adds ButtonSettings, places it on the wall's side anchor and copies
 * the data fields into it.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.UI
{
    public class Button
    {
        private GameObject buttonPrefab;

        const float Z_VALUE = 0;


        public Button()
        {
            buttonPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/ButtonWall");
        }


        public GameObject Create(Transform parent, int size, ButtonData data)
        {
            ButtonSettings button = GameObject.Instantiate(buttonPrefab).AddComponent<ButtonSettings>();
            if (button)
            {
                button.tag = Tags.ButtonWall.ToString();

                switch (data.Side)
                {
                    case WallElementSide.Left:
                        // Left gets a negative x scale, which mirrors the sprite: size 2 gives
                        // (-2, 2) on Left and (2, 2) on Right. Any other side leaves the button
                        // unparented, where Instantiate put it.
                        SetTransform(button.gameObject, parent.Find("Left"), -size, size);
                        break;
                    case WallElementSide.Right:
                        SetTransform(button.gameObject, parent.Find("Right"), size, size);
                        break;
                }

                button.Data.R = data.R;
                button.Data.Side = data.Side;
                button.Data.Timer = data.Timer;
                button.Data.WId = data.WId;
            }

            return button.gameObject;

        }

        private void SetTransform(GameObject go, Transform parent, int x, int y)
        {
            go.transform.localScale = new Vector2(x, y);
            go.transform.SetParent(parent);
            // Zeroing local position and rotation under the anchor snaps the button onto it. The
            // final SetParent keeps that world placement while moving the button under the level
            // root.
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);
            go.transform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);

        }

    }
}
