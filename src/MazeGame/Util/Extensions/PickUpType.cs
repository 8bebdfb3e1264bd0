/*
 * Holds a single pick-up kind, WalkWay, which is also the default value.
 */
namespace MazeGame.Util.Extensions
{
    public enum PickUpType
    {
        WalkWay = 0
    }
}
