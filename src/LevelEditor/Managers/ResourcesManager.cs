using UnityEngine;

namespace LevelEditor.Managers
{
    /// <summary>
    /// Holds the prefabs the editor instantiates and the sprites it swaps when a tile or joint
    /// changes type. All of them are set in the scene.
    /// </summary>
    public class ResourcesManager : Manager<ResourcesManager>
    {
        #region Prefabs
        public GameObject FloorNormalPrefab;
        public GameObject JointPrefab;
        public GameObject WallRotatorPrefab;
        public GameObject RotatorPrefab;
        public GameObject PortalPrefab;
        public GameObject EnemyPrefab;
        public GameObject TurretPrefab;
        public GameObject DirectionPrefab;
        public GameObject SpikePrefab;
        public GameObject KeyPrefab;
        public GameObject CurrencyPickUpPrefab;
        public GameObject BatteryPickUpPrefab;
        public GameObject WalkwayPickUpPrefab;
        public GameObject PressurePlateBox;
        public GameObject MoveBoxNormal;
        public GameObject StopTilePrefab;
        public GameObject PacmanKeyPrefab;
        public GameObject PacmanDoorPrefab;
        public GameObject CursorPrefab;
        #endregion

        #region Sprites
        public Sprite FloorNormal;
        public Sprite FloorIce;
        public Sprite FloorBreakable;
        public Sprite FloorDrain;
        public Sprite JointNormal;
        public Sprite JointIce;
        public Sprite JointDrain;
        public Sprite BoxNormal;
        public Sprite BoxExploding;
        #endregion
    }
}
