/*
 * Names sixteen option panels, numbered 0 to 15, with None last at 16.
 */
namespace LevelEditor.Util.Extensions
{
    public enum PanelType
    {
        MazeOptions = 0,
        EnemyOptions = 1,
        NumberOptions = 2,
        InteractableOptions = 3,
        SpikeOptions = 4,
        DoorOptions = 5,
        KeyOptions = 6,
        PortalOptions = 7,
        TurretOptions = 8,
        DirectionOptions = 9,
        RotatorOptions = 10,
        RotatorWallOptions = 11,
        PickUpOptions = 12,
        MoveBoxOptions = 13,
        PressurePlateBoxOptions = 14,
        PacmanDoorOptions = 15,
        /// <summary>
        /// Because None is last, an unassigned PanelType holds MazeOptions, so None has to be set
        /// explicitly.
        /// </summary>
        None = 16
    }
}
