/*
 * Builds the wall pieces ("joints") that sit on the edges between floor cells. CreateJoint maps an
 * integer type to a prefab, with River and Bridge sharing the normal prefab. SetTransform then
 * puts the piece on the bottom or left edge of cell (column,row), according to the alignment code.
 * The piece's WallBaseMechanic gets its type and a text Id from GenerateId, and the same Id
 * becomes the GameObject's name. None and unknown types log a warning and return null.
 */
using General.Extensions;
using MazeGame.Core;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryJoint : FactoryBase
    {
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
        #endregion
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _jointNormalPrefab = null;
        [SerializeField]
        private GameObject _jointIcePrefab = null;
        [SerializeField]
        private GameObject _jointBreakablePrefab = null;
        [SerializeField]
        private GameObject _jointDrainPrefab = null;
        #endregion

        /// <summary>
        /// type is a JointType code and alignment a JointAlignment code. The result is null only
        /// when type selects no prefab.
        /// </summary>
        public GameObject CreateJoint(int type, int alignment, int column, int row, float size)
        {
            GameObject joint = null;
            JointType myType = (JointType)type;

            switch (myType)
            {
                case JointType.River:
                    joint = SpawnJointRiver();
                    break;
                case JointType.Bridge:
                    joint = SpawnJointBridge();
                    break;
                case JointType.Ice:
                    joint = SpawnJointIce();
                    break;
                case JointType.Break:
                    joint = SpawnJointBreak();
                    break;
                case JointType.Drain:
                    joint = SpawnJointDrain();
                    break;
                case JointType.None:
                    Debug.LogWarning("string xml doesn't match wallBase enum Type");
                    break;
                default:
                    Debug.LogWarning("string xml doesn't match wallBase enum Type");
                    break;
            }

            if (joint)
            {
                // The world position and rotation are set first, and SetParent keeps the world
                // pose, so the piece stays on its edge under _parent.
                SetTransform(joint.transform, alignment, column, row, size);
                joint.transform.localScale = new Vector2(size, size);
                joint.transform.SetParent(_parent);
                WallBaseMechanic wbm = joint.GetComponent<WallBaseMechanic>();
                // The Id is also written to the object's name, so the same string identifies the
                // joint in the scene hierarchy.
                wbm.Id = GenerateId(column, row, alignment);
                wbm.Type = myType;
                joint.name = wbm.Id;


            }
            return joint;
        }

        /// <summary>
        /// Column and row are zero-padded to two digits and the alignment is appended unpadded:
        /// column 3, row 12, alignment 1 give "J03121". The fixed width keeps Ids from colliding
        /// only while column and row stay between 0 and 99.
        /// </summary>
        private string GenerateId(int column, int row, int alignment)
        {
            string columnString = "";
            string rowString = "";

            if (column < 10)
            {
                columnString = string.Format("0{0}", column);
            }
            else
            {
                columnString = column.ToString();
            }

            if (row < 10)
            {
                rowString = string.Format("0{0}", row);
            }
            else
            {
                rowString = row.ToString();
            }

            return string.Format("J{0}{1}{2}", columnString, rowString, alignment);
        }


        private GameObject SpawnJointDrain()
        {
            return Instantiate(_jointDrainPrefab);
        }

        private GameObject SpawnJointRiver()
        {
            return Instantiate(_jointNormalPrefab);
        }

        private GameObject SpawnJointBreak()
        {
            return Instantiate(_jointBreakablePrefab);
        }

        /// <summary>
        /// Reuses the normal prefab but shows its sprite and turns off its 2D collider, so the
        /// piece is drawn but takes no part in physics contacts.
        /// </summary>
        private GameObject SpawnJointBridge()
        {
            GameObject go = Instantiate(_jointNormalPrefab);
            go.GetComponent<SpriteRenderer>().enabled = true;
            go.GetComponent<BoxCollider2D>().enabled = false;
            return go;
        }

        private GameObject SpawnJointIce()
        {
            return Instantiate(_jointIcePrefab);
        }

        /// <summary>
        /// Horizontal pieces sit at the cell's horizontal centre on its bottom edge, turned -90
        /// degrees. Vertical pieces sit on the left edge at the vertical centre, unrotated. With
        /// column 1, row 2, size 1 and bounds at 0, horizontal gives (1.5, 2) and vertical gives
        /// (1, 2.5). None or unknown alignments leave the piece at the world origin with no
        /// rotation.
        /// </summary>
        private void SetTransform(Transform wall, int alignment, int column, int row, float size)
        {
            Vector3 _rot = Vector3.zero;
            Vector3 _pos = Vector3.zero;

            JointAlignment jointAlignment = (JointAlignment)alignment;

            switch (jointAlignment)
            {
                case JointAlignment.Horizontal:
                    _rot = new Vector3(0, 0, -90);
                    _pos = new Vector3((column * size) + size / 2 + LayoutManager.Instance.LevelBounds.Left, (row * size) + LayoutManager.Instance.LevelBounds.Bottom, 0);
                    break;
                case JointAlignment.Vertical:
                    _rot = new Vector3(0, 0, 0);
                    _pos = new Vector3((column * size) + LayoutManager.Instance.LevelBounds.Left, (row * size) + size / 2 + LayoutManager.Instance.LevelBounds.Bottom, 0);
                    break;
                case JointAlignment.None:
                    Debug.LogWarning("string xml doesn't match wallBase enum Alignment");
                    break;
                default:
                    Debug.LogWarning("string xml doesn't match wallBase enum Alignment");
                    break;
            }

            wall.position = _pos;
            wall.rotation = Quaternion.Euler(_rot);
        }

    }
}
