/*
 * Represents a single reward pickup on the level-selection path. Initialize stores the reward and
 * its id and writes the count onto the label. CollectReward grants coins with a fly animation, or
 * batteries, and records the id in UserDataManager.LevelSelectionRewards. It then destroys the
 * pickup's GameObject. Coins take precedence when both counts are positive.
 */
using System.Collections.Generic;
using MazeGame.Managers;
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace MazeGame.UI
{
    public class LevelSelectionRewardPickup : MonoBehaviour
    {
        WorldLevelDefinitionManager.RewardData _rewardData;
        
        string _id;

        public void Initialize(WorldLevelDefinitionManager.RewardData pickupReward, string id)
        {
            if (pickupReward == null)
            {
                // With no reward, nothing is stored and the label is left untouched.
                return;
            }
            _rewardData = pickupReward;
            _id = id;
            SpawnReward();
        }

        void SpawnReward()
        {
            if (_rewardData.NumberCoins > 0)
            {
                // The label is child 1 of child 0, so the pickup's hierarchy must keep that
                // layout.
                transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = _rewardData.NumberCoins.ToString();
            }
            else if (_rewardData.NumberBatteries > 0)
            {
                transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = _rewardData.NumberBatteries.ToString();
            }
        }

        public void CollectReward()
        {
            if (_rewardData.NumberCoins > 0)
            {
                // Always animates 15 coin icons, whatever the amount.
                UiAnimations.instance.AnimateReceiveItemVertical(transform.position, 15, UiAnimations.RewardItem.Coins, _rewardData.NumberCoins, true);
                EconomyManager.Instance.IncreaseRoboCoins(_rewardData.NumberCoins, "LevelSelection", "CoinsAtPath");
                SavePickupToUserData();
            }
            else if (_rewardData.NumberBatteries > 0)
            {
                EconomyManager.Instance.IncreaseBatteries(_rewardData.NumberBatteries);
                SavePickupToUserData();
            }

            PlayCollectAnimation();
        }

        void PlayCollectAnimation()
        {
            Destroy(gameObject);
        }

        void SavePickupToUserData()
        {
            // save reward in user data
            List<string> collectedRewards = UserDataManager.LevelSelectionRewards ?? new List<string>();

            collectedRewards.Add(_id);
            UserDataManager.LevelSelectionRewards = collectedRewards;
        }
    }
}
