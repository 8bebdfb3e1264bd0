/*
 * Three promo popup kinds, implicitly 0 to 2; there is no None, so the default is FeedBack.
 */
namespace MazeGame.Util.Extensions
{
    public enum PromoPopupType
    {
        FeedBack,
        RateUs,
        PlayerSatisfied
    }
}
