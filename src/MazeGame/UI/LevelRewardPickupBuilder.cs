/*
 * Adds one reward pickup to a level-selection entry, choosing the prefab from the reward data.
 * Coins take precedence: with any coins the coin prefab is used even if batteries are set too,
 * with only batteries the battery prefab, and with neither no object is created. Both paths put
 * the new object under the child "pnlRewardPickupItem" of the given parent and hand it the reward
 * data and id.
 */
using General.Util;
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.UI
{
    public class LevelRewardPickupBuilder : MonoBehaviour
    {
        [SerializeField] private GameObject _rewardRoCoinPrefab;
        [SerializeField] private GameObject _rewardBatteryPrefab;

        public void CreatePickup(WorldLevelDefinitionManager.RewardData rewardData, GameObject parent, string rewardId)
        {
            if (rewardData.NumberCoins > 0)
            {
                CreateRoCoinPickup(rewardData, parent, rewardId);
            }
            else if (rewardData.NumberBatteries > 0)
            {
                CreateBatteryPickup(rewardData, parent, rewardId);
            }
        }

        private void CreateRoCoinPickup(WorldLevelDefinitionManager.RewardData rewardData, GameObject parent, string rewardId)
        {
            GameObject obj = Instantiate(_rewardRoCoinPrefab);
            // SetParent keeps the world transform by default, so local position and scale are
            // reset next to centre the pickup in its container at unit scale whatever that
            // container's scale is.
            obj.transform.SetParent(Utility.GetChildWithName("pnlRewardPickupItem", parent).transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<LevelSelectionRewardPickup>().Initialize(rewardData, rewardId);
        }
        
        private void CreateBatteryPickup(WorldLevelDefinitionManager.RewardData rewardData, GameObject parent, string rewardId)
        {
            GameObject obj = Instantiate(_rewardBatteryPrefab);
            // Same placement as the coin pickup: the battery goes under the same container and
            // gets its local position and scale reset.
            obj.transform.SetParent(Utility.GetChildWithName("pnlRewardPickupItem", parent).transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<LevelSelectionRewardPickup>().Initialize(rewardData, rewardId);
        }
    }
}
