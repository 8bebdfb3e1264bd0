/*
 * Builds a wall switch from SwitchData, much as a wall button is built. The constructor loads the
 * Switch prefab once. Create instantiates it, adds SwitchSettings, places it on the wall's side
 * anchor and copies R, Side and WId.
 */
using System.Linq;
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.UI
{
    public class Switch
    {
        private GameObject switchPrefab;

        const float Z_VALUE = 0;


        public Switch()
        {
            switchPrefab = Resources.Load<GameObject>("Prefabs/LevelEditorPrefabs/Switch");
        }


        public GameObject Create(Transform parent, int size, SwitchData data)
        {
            // data.R may be null or empty: its first element is logged only when present, before
            // anything is instantiated.
            if (data.R != null && data.R.Any()) Debug.Log(data.R[0].ToString());
            SwitchSettings lever = GameObject.Instantiate(switchPrefab).AddComponent<SwitchSettings>();
            if (lever)
            {
                lever.tag = Tags.WallSwitch.ToString();

                switch (data.Side)
                {
                    case WallElementSide.Left:
                        // Left mirrors the sprite with a negative x scale, e.g. (-2, 2) for size
                        // 2. A side other than Left or Right leaves the switch unparented, where
                        // Instantiate put it.
                        SetTransform(lever.gameObject, parent.Find("Left"), -size, size);
                        break;
                    case WallElementSide.Right:
                        SetTransform(lever.gameObject, parent.Find("Right"), size, size);
                        break;
                }


                lever.Data.R = data.R;
                lever.Data.Side = data.Side;
                lever.Data.WId = data.WId;
            }

            return lever.gameObject;

        }

        private void SetTransform(GameObject go, Transform parent, int x, int y)
        {
            go.transform.localScale = new Vector2(x, y);

            go.transform.SetParent(parent);
            // The switch sits at -5 on the anchor's local z, with zero local rotation. The last
            // SetParent keeps that world placement while moving the switch under the level root.
            go.transform.localPosition = new Vector3(0,0,-5);
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);
            go.transform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);

        }
    }
}
