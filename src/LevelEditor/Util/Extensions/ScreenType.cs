/*
 * The editor's six screens, 0 to 5, then None; it is a separate type from
 * MazeGame.Util.Extensions.ScreenType despite the shared name.
 */
namespace LevelEditor.Util.Extensions
{
    public enum ScreenType
    {
        MainScreen = 0,
        NewScreen = 1,
        ImportScreen = 2,
        ManualScreen = 3,
        GenerationScreen = 4,
        EditorScreen = 5,
        None = 6
    }
}
