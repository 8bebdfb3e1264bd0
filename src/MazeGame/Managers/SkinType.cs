/*
 * Four skin tiers with implicit values COMMON 0, RARE 1, LEGENDARY 2 and BONUS 3, so reordering
 * members changes their numeric values.
 */
namespace MazeGame.Managers
{
    [System.Serializable]
    public enum SkinType
    {
        COMMON,
        RARE,
        LEGENDARY,
        BONUS
    }
}
