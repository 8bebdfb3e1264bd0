/*
 * Level end results numbered 0 to 6, with None at 0 as the default before any result is set.
 */
namespace MazeGame.Util.Extensions
{
    public enum ResultLevelEnded
    {
        None = 0,
        Won = 1,
        EnergyDepleted = 2,
        Restart = 3,
        Quit = 4,
        Skipped = 5,
        Failed = 6
    }
}
