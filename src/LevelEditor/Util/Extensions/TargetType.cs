/*
 * Target choices Joints, FloorTiles or Both, numbered 0 to 2; None is 3, and the default value is
 * Joints.
 */
namespace LevelEditor.Util.Extensions
{
    public enum TargetType
    {
        Joints = 0,
        FloorTiles = 1,
        Both = 2,
        None = 3
    }
}
