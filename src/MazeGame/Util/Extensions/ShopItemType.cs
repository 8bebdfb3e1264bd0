/*
 * Four shop item kinds with implicit values Batteries 0 to NoAds 3; the default is Batteries.
 */
namespace MazeGame.Util.Extensions
{
    public enum ShopItemType
    {
        Batteries,
        RoCoins,
        Bundle,
        NoAds
    }
}
