/*
 * A coin pickup placed in a maze level. When the player's collider enters its trigger outside hint
 * mode, it records its Id in the user's list of taken pickups. It then plays the pickup sound,
 * animates the coins toward the UI, credits them and removes itself. Instantiate must run first to
 * set the Id, sprite and amount.
 */
using MazeGame.Managers;
using static MazeGame.Managers.UiAnimations;
using UnityEngine;

namespace General.Character
{
    public class CurrencyPickUp : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] _coinPickupSprites;

        public string Id { get; private set; }
        public int amount { get; private set; }

        private void OnTriggerEnter2D(Collider2D triggerCollider2D)
        {
            // The tag string is parsed into the Tags enum with Tags.None passed as the fallback,
            // and only Player goes on.
            if (Util.Utility.ParseEnum(triggerCollider2D.tag, Extensions.Tags.None) == Extensions.Tags.Player)
            {
                // In hint play mode the pickup is left untouched and can still be collected later.
                if (LevelManager.Instance.CurrentActiveLevel.CurrentPlayMode ==
                    MazeGame.Core.ActiveLevel.LevelPlayMode.Hint)
                    return;
                // Destroy only takes effect at the end of the frame, so the collider is switched
                // off at once to keep another trigger in the same frame from paying out twice.
                GetComponent<CircleCollider2D>().enabled = false;
                var levelId =LevelManager.Instance.CurrentActiveLevel.LevelName;
                PickupCoin(Id, levelId);
                AudioManager.Instance.PlayEffect(AudioManager.Instance.sfxCoinPickup);
                MenuManager.Instance.UiAnimations.AnimateReceiveItemVertical(transform.position, amount,
                    RewardItem.Coins,amount);
                EconomyManager.Instance.IncreaseRoboCoins(amount, "Game", "CurrencyLevelPickup");

                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Creates the list on first use, then appends this pickup's Id with no check for an entry
        /// that is already there.
        /// </summary>
        private void PickupCoin(string id, string levelId)
        {
            if (UserDataManager.CoinPickupsTakenLevels == null)
                UserDataManager.CoinPickupsTakenLevels = new System.Collections.Generic.List<string>();
            var takenPickups = UserDataManager.CoinPickupsTakenLevels;
            takenPickups.Add(Id);
            UserDataManager.CoinPickupsTakenLevels = takenPickups;
        }

        /// <summary>
        /// Low, Mid and High each set the sprite at index 0, 1 or 2 and each grant 50 coins, so the
        /// array needs at least three sprites for High. None and unknown values keep the current
        /// sprite and grant 10.
        /// </summary>
        public void Instantiate(Extensions.PickUpAmount _amount, string _id)
        {
            Id = _id;
            switch (_amount)
            {
                case Extensions.PickUpAmount.Low:
                    GetComponent<SpriteRenderer>().sprite = _coinPickupSprites[0];
                    amount = 50;
                    break;
                case Extensions.PickUpAmount.Mid:
                    GetComponent<SpriteRenderer>().sprite = _coinPickupSprites[1];
                    amount = 50;
                    break;
                case Extensions.PickUpAmount.High:
                    GetComponent<SpriteRenderer>().sprite = _coinPickupSprites[2];
                    amount = 50;
                    break;
                case Extensions.PickUpAmount.None:
                    amount = 10;
                    break;
                default:
                    amount = 10;
                    break;
            }
        }
    }
}
