/*
 * Builds a turret GameObject for a wall from the prefab held by ResourcesManager. The turret gets
 * a 2D box collider and a tag. For a Left or Right side it is placed on the wall's child of that
 * name, then moved under the level transform. The fields of TurretData are copied one by one into
 * a new TurretSettings component. Create returns the instance.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Core.Serializable;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.UI
{
    public class Turret
    {
        public GameObject Create(Transform parent, int size, TurretData data)
        {
            GameObject turret = Object.Instantiate(Manager<ResourcesManager>.Instance.TurretPrefab);

            // The collider is added before the check below.
            turret.AddComponent<BoxCollider2D>();
            
            if (turret)
            {
                turret.tag = Tags.TurretWall.ToString();
                
                Debug.Log(data.Side);
                
                switch (data.Side)
                {
                    case WallElementSide.Left:
                        // A negative x scale mirrors a left turret, so size 2 gives scale (-2, 2)
                        // on the left and (2, 2) on the right. Any other side leaves the turret at
                        // the prefab's position.
                        SetTransform(turret, parent.Find("Left"), -size, size);
                        break;
                    case WallElementSide.Right:
                        SetTransform(turret, parent.Find("Right"), size, size);
                        break;
                }
                
                var turretSettings = turret.AddComponent<TurretSettings>();
                turretSettings.Data.WId = data.WId;
                turretSettings.Data.Side = data.Side;
                turretSettings.Data.IsOn = data.IsOn;
                turretSettings.Data.StartOffset = data.StartOffset;
                turretSettings.Data.BS = data.BS;
                turretSettings.Data.FR = data.FR;
                turretSettings.Data.Damage = data.Damage;
                // The id is copied only when it is present; otherwise the id that TurretSettings
                // already holds is kept.
                if (!string.IsNullOrEmpty(data.Id))
                {
                    turretSettings.Data.Id = data.Id;
                }
            }
            return turret;
        }

        private void SetTransform(GameObject go, Transform parent, int x, int y)
        {
            go.transform.localScale = new Vector2(x, y);
            
            // Parenting to the side child first makes the local position and rotation below
            // relative to that child.
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0f, 0f, -5f);
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);
            
            // SetParent keeps the world pose by default, so the turret stays where it was placed
            // while moving under the level transform.
            go.transform.SetParent(Manager<LevelCreationManager>.Instance.LevelTransform);
        }
    }
}
