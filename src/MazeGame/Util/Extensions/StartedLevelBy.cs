/*
 * Ways a level was started, numbered 0 to 3; with no None member, the default is LevelSelect.
 */
namespace MazeGame.Util.Extensions
{
    public enum StartedLevelBy
    {
        LevelSelect = 0,
        LevelFailed = 1,
        RetryPanic = 2,
        Options = 3
    }
}
