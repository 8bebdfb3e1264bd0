/*
 * Creates a joint on a grid cell edge from ResourcesManager's JointPrefab. The alignment picks the
 * position and rotation. The new JointSettings is initialised with type River plus the alignment,
 * column and row.
 */
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using UnityEngine;

namespace LevelEditor.UI
{
    public class Joint
    {
        private LevelCreationManager levelCreationManager;

        public Joint()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        public GameObject Create(int column, int row, int size, Vector3 startOffset, JointAlignment alignment)
        {
            GameObject jointPrefab = GameObject.Instantiate(Manager<ResourcesManager>.Instance.JointPrefab);

            Vector3 position = Vector3.zero;
            Vector3 rotation = Vector3.zero;
            JointType type = JointType.River;

            switch (alignment)
            {
                // Horizontal joints sit at the centre of the cell's lower edge, turned -90
                // degrees. Vertical ones sit at the centre of its left edge, unrotated. With size
                // 2, zero offset, column 1 and row 1, a horizontal joint lands at (3, 2) and a
                // vertical one at (2, 3). Any other alignment keeps both position and rotation at
                // zero.
                case JointAlignment.Horizontal:

                    rotation = new Vector3(0,0,-90);
                    position = new Vector2(startOffset.x + column * size + size / 2f, startOffset.y + (row * size));
                    break;

                case JointAlignment.Vertical:

                    rotation = new Vector3(0, 0, 0);
                    position = new Vector2(startOffset.x + column * size, startOffset.y + (row * size) + size / 2f);
                    break;

            }

            if (jointPrefab != null)
            {
                jointPrefab.transform.SetParent(levelCreationManager.LevelTransform);
                jointPrefab.transform.position = position;
                jointPrefab.transform.rotation = Quaternion.Euler(rotation);
                jointPrefab.transform.localScale = new Vector3(size, size, 1);
                jointPrefab.tag = Tags.Joint.ToString();
                // Sorting order 5 draws the joint over sprites in the same layer that have a lower
                // order.
                jointPrefab.GetComponent<SpriteRenderer>().sortingOrder = 5;

                JointSettings joint = jointPrefab.AddComponent<JointSettings>();
                joint.Initialize(type, alignment, column, row);



            }
            return jointPrefab;
        }
    }
}
