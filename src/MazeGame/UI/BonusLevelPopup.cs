/*
 * Bonus level popup that adds nothing to what PopupBase provides.
 */
namespace MazeGame.UI
{
    public class BonusLevelPopup : PopupBase
    {

    }
}
