/*
 * Four promo moments with implicit values StartApp 0 to CloseApp 3; the default is StartApp.
 */
namespace MazeGame.Util.Extensions
{
    public enum PromoMomentType
    {
        StartApp,
        CompleteLevel,
        FailLevel,
        CloseApp
    }
}
