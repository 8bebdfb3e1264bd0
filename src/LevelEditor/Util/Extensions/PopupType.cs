/*
 * Editor popups numbered 0 to 4 with None at 5; the default value is WallPuzzleElement.
 */
namespace LevelEditor.Util.Extensions
{
    public enum PopupType
    {
        WallPuzzleElement = 0,
        FloorPuzzleElement = 1,
        ExportSettings = 2,
        Hint = 3,
        Message = 4,
        None = 5
    }
}
