/*
 * Lists sixteen floor element kinds, numbered 0 to 15, then None at 16.
 */
namespace LevelEditor.Util.Extensions
{
    public enum FloorElementType
    {
        Spawn = 0,
        End = 1,
        Key = 2,
        Portal = 3,
        Direction = 4,
        Rotator = 5,
        PickUp = 6,
        Spike = 7,
        Enemy = 8,
        Number = 9,
        MoveBox = 10,
        PressurePlateBox = 11,
        StopTile = 12,
        Battery = 13,
        PacmanDoor = 14,
        PacmanKey = 15,
        /// <summary>
        /// Since None is last, an unassigned FloorElementType holds Spawn, not None.
        /// </summary>
        None = 16
    }
}
