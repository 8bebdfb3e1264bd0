/*
 * Game screens numbered 0 to 8 without a None member, so the default value is LevelSelection; it
 * is a separate type from the editor's ScreenType of the same name.
 */
namespace MazeGame.Util.Extensions
{
    public enum ScreenType
    {
        LevelSelection = 0,
        InGame = 1,
        LevelCompleted = 2,
        LevelFailed = 3,
        TestLevelSelection = 4,
        Shop = 5,
        CustomizePlayer = 6,
        ReceiveReward = 7,
        EquipSkin = 8
    }
}
