/*
 * Swipe directions with NONE at 0, so default(SwipeDirection) means no swipe; the four directions
 * are 1 to 4.
 */
namespace MazeGame.Core
{
    public enum SwipeDirection
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
        UP = 3,
        DOWN = 4
    }
}
