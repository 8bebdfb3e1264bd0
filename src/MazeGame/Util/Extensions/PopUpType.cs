/*
 * Identifies the game's popups by explicit numbers 0 to 27, with None at 0 so a PopUpType field
 * left unassigned means no popup.
 */
namespace MazeGame.Util.Extensions
{
    public enum PopUpType
    {
        None = 0,
        TestLevel = 1,
        TestWorld = 2,
        Settings = 3,
        Options = 4,
        QuitLevel = 5,
        Tutorial = 6,
        LevelRestart = 7,
        Revive = 8,
        RewardedVideo = 9,
        WatchSolution = 10,
        SkipLevel = 11,
        Panic = 12,
        Shop = 13,
        ExtraBonusSkins = 14,
        RewardedVideoFailed = 15,
        RefillBattery = 16,
        UnlockedFirstBonusLevel = 17,
        Error = 18,
        ErrorLoadingIAP = 19,
        PrivacyPolicy = 20,
        ContactUs = 21,
        StartLevel = 22,
        CoinOrReward = 23,
        StartLevelBanner = 24,
        LevelCompleted = 25,
        SolutionOptions = 26,
        /// <summary>
        /// Facebook is the highest value, 27, and the values run from 0 without gaps.
        /// </summary>
        Facebook = 27
    }

}
