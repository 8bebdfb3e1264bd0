/*
 * Four input modes with implicit values 0 to 3; inserting a member shifts every later value.
 */
namespace MazeGame.Util.Extensions
{
    public enum InteractionType
    {
        SwipeFromBob,
        DragFollowBob,
        SwipeWithoutBob,
        DragWithoutBob
    }
}
