/*
 * Wall on a rotator. Awake gives the inherited Id a form such as "RotatorWall5432" and names the
 * object after it. WallId is stored separately.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class RotatorWallSettings : WallSettings
	{
		public string WallId { get; set; }

        private void Awake()
        {
            Id = string.Format("RotatorWall{0}", GetInstanceID());
            name = Id;
        }
    }
}
