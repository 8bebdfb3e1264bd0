/*
 * Five joint element kinds numbered 0 to 4, then None at 5; the default value is Switch, not None.
 */
namespace LevelEditor.Util.Extensions
{
    public enum JointElementType
    {
        Switch = 0,
        Button = 1,
        Turret = 2,
        Door = 3,
        RotatorWall = 4,
        None = 5
    }
}
