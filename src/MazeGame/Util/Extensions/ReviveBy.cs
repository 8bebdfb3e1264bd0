/*
 * Two revive methods, Battery at 0 and RewardedVideo at 1; Battery is the default value.
 */
namespace MazeGame.Util.Extensions
{
    public enum ReviveBy
    {
        Battery = 0,
        RewardedVideo = 1
    }
}
