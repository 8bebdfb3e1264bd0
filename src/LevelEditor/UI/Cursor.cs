/*
 * Each frame, Update moves this object to the mouse, or along one locked axis. The trigger
 * callback then hands whatever it touches to the LevelCreationManager singleton, which does the
 * changing, spawning and deleting. The shift-drag state lives in three fields, which are reset
 * when either mouse button is released. IsDeleting is set from outside and decides, on each
 * contact, whether to erase or paint.
 */
using General.Extensions;
using General.Util;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using LevelEditor.Util.Extensions;
using UnityEngine;
using LevelCreationState = LevelEditor.Util.Extensions.State;

namespace LevelEditor.UI
{
    /// <summary>
    /// Paints or erases floors and joints by moving a trigger collider over them, and only while
    /// LevelCreationState is UsingToolset. The cursor moves only while the left or right button is held.
    /// With LeftShift held, it slides along one axis.
    /// </summary>
    public class Cursor : MonoBehaviour
    {
        private LevelCreationManager levelCreationManager;

        /// <summary>
        /// Vector2.zero here means no sample yet, so the first shifted frame of a drag only records
        /// the position. A real sample at the screen origin reads the same way.
        /// </summary>
        private Vector2 lastMousePosition = Vector2.zero;
        private Vector2 direction = Vector2.zero;
        /// <summary>
        /// Once set, the axis stays fixed until a mouse button is released, even if shift is let go
        /// and pressed again.
        /// </summary>
        private bool directionLocked;
        public bool IsDeleting { get; set; }

        private void Awake()
        {
            levelCreationManager = Manager<LevelCreationManager>.Instance;
        }

        /// <summary>
        /// Turns the mouse movement since the last sample into one of four axis directions. It
        /// takes the arccosine of dot products to get angles from 0 to 180 degrees. A move of (3,
        /// 1) is 18.4 degrees from right and returns right. An exact 45-degree move such as (1, 1)
        /// returns zero, and so does no movement at all, which leaves the axis unlocked.
        /// </summary>
        private Vector2 GetDirection()
        {
            Vector2 mouseDirection = ((Vector2)Input.mousePosition - lastMousePosition).normalized;
            float angle = Vector2.Dot(mouseDirection, Vector2.right);
            angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
            if(angle < 45)
            {
                return Vector2.right;
            }
            if ((180-angle) < 45)
            {
                return Vector2.left;
            }            
            angle = Vector2.Dot(mouseDirection, Vector2.up);
            angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
            if (angle < 45)
            {
                return Vector2.up;
            }            
            if ((180 - angle) < 45)
            {
                return Vector2.down;
            }
            return Vector2.zero;
        }

        void Update()
        {
            if (levelCreationManager.State == LevelCreationState.UsingToolset)
            {
                if (Input.GetMouseButton((int)MouseClick.LeftClick) || Input.GetMouseButton((int)MouseClick.RightClick))
                {
                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        // Locking needs two samples, so the earliest an axis can be picked is the
                        // second shifted frame, and only once GetDirection returns a non-zero
                        // direction.
                        if(lastMousePosition != Vector2.zero)
                        {
                            if (!directionLocked)
                            {
                                direction = GetDirection();
                                if (direction != Vector2.zero)
                                {
                                    directionLocked = true;
                                }
                            }
                            if (direction == Vector2.right || direction == Vector2.left)
                            {
                                // A horizontal lock follows only the mouse's world x and keeps the
                                // current y, so the cursor slides along its row. Every branch
                                // fixes z at -0.9.
                                transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
                                    transform.position.y, -0.9f);
                            }
                            else if(direction == Vector2.down || direction == Vector2.up)
                            {
                                transform.position = new Vector3(transform.position.x,
                                    Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -0.9f);
                            }
                        }
                        lastMousePosition = Input.mousePosition;
                    }
                    else
                    {
                        transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
                            Camera.main.ScreenToWorldPoint(Input.mousePosition).y, -0.9f);
                    }
                }

                // Releasing either button clears the sample and the lock, so the next drag picks a
                // fresh axis.
                if (Input.GetMouseButtonUp((int)MouseClick.LeftClick) || Input.GetMouseButtonUp((int)MouseClick.RightClick))
                {
                    lastMousePosition = Vector2.zero;
                    directionLocked = false;
                }
            }
        }

        /// <summary>
        /// The tool and target are read from the manager on each contact. A tag that doesn't parse
        /// to Tags becomes Tags.None, which ManageFloorsAndJoints ignores.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collider)
        {
            ToolType toolType = Manager<LevelCreationManager>.Instance.ToolType;
            TargetType type = Manager<LevelCreationManager>.Instance.TargetType;
            Tags collidedObjectTag = Utility.ParseEnum<Tags>(collider.tag, Tags.None);
            if (levelCreationManager.State == LevelCreationState.UsingToolset)
            {
                switch (toolType)
                {
                    // Each tool maps to one joint type and one floor type; for example, Normal
                    // paints Bridge joints and Normal floors. Tool values not listed do nothing.
                    case ToolType.None:
                        return;
                    case ToolType.Normal:

                        ManageFloorsAndJoints(collider, collidedObjectTag, type, JointType.Bridge, FloorType.Normal);
                        break;
                    case ToolType.Ice:

                        ManageFloorsAndJoints(collider, collidedObjectTag, type, JointType.Ice, FloorType.Ice);
                        break;
                    case ToolType.Breakable:

                        ManageFloorsAndJoints(collider, collidedObjectTag, type, JointType.Break, FloorType.Breakable);
                        break;
                    case ToolType.Drain:
                        ManageFloorsAndJoints(collider, collidedObjectTag, type, JointType.Drain, FloorType.Drain);
                        break;
                }
            }
        }

        /// <summary>
        /// A Joint tag is handled as a joint, and a NormalFloor, IceFloor or BreakableFloor tag as
        /// a floor. Each is handled only if the target type is its own kind or Both; any other tag
        /// is left alone.
        /// </summary>
        private void ManageFloorsAndJoints(Collider2D collider, Tags tag, TargetType type, JointType newJointType, FloorType newFloorType)
        {
            if (tag == Tags.Joint)
            {
                if (type == TargetType.Joints || type == TargetType.Both)
                {
                    if (IsDeleting)
                    {
                        levelCreationManager.DeleteJoint(collider.gameObject);
                    }
                    else
                    {
                        levelCreationManager.ChangeJoint(collider.gameObject, newJointType);
                        levelCreationManager.SpawnJoint(collider.gameObject);
                    }
                }
            }

            if (tag == Tags.NormalFloor || tag == Tags.IceFloor || tag == Tags.BreakableFloor)
            {
                if (type == TargetType.FloorTiles || type == TargetType.Both)
                {
                    if (IsDeleting)
                    {
                        levelCreationManager.DeleteFloor(collider.gameObject);

                    }
                    else
                    {
                        levelCreationManager.ChangeFloor(collider.gameObject, newFloorType);
                        levelCreationManager.SpawnFloor(collider.gameObject);
                    }

                }
            }
        }
    }
}
