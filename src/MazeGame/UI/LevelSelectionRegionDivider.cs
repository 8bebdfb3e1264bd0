/*
 * Shows and hands out the bonus reward on a level-selection region divider. Initialize builds a
 * single icon from a coin or battery prefab under the reward holder. If the reward has batteries,
 * that branch wins and only the battery count is stored. Initialize must run before CollectReward,
 * which reads the stored amount and id. CollectReward grants the amount through EconomyManager and
 * appends the id to UserDataManager.LevelSelectionRewards. It then removes the collider and the
 * reward's parent object.
 */
using System.Collections.Generic;
using MazeGame.Managers;
using UnityEngine;
using TMPro;

namespace MazeGame.UI
{  
    public class LevelSelectionRegionDivider : MonoBehaviour
    {
        const float COLLECT_REWARD_TIME_IN_SECONDS = 1f;

        [SerializeField] GameObject _rewardHolder;
        
        [SerializeField] GameObject _batteryIconPrefab;
        [SerializeField] GameObject _coinIconPrefab;

        string _id;

        /// <summary>
        /// Where the reward holder's parent is moved on collect. For example, a parent at (100, 0)
        /// on a divider 200 wide gives (300, 0).
        /// </summary>
        Vector2 _targetPositionXCollectAnimation;

        /// <summary>
        /// Initialize sets at most one of these two counts. If neither count is positive, both stay
        /// zero and _id stays unset.
        /// </summary>
        int _batteryAmount;
        int _coinAmount;
        
        void Awake()
        {
        }

        public void Initialize(WorldLevelDefinitionManager.RewardData regionReward, string id)
        {
            if (regionReward == null)
            {
                // A missing reward removes the whole reward display, which is the holder's parent,
                // while the divider itself stays.
                Destroy(_rewardHolder.transform.parent.gameObject);
                return;
            }

            if (regionReward.NumberBatteries > 0)
            {
                _targetPositionXCollectAnimation = _rewardHolder.transform.parent.GetComponent<RectTransform>().anchoredPosition + new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0f);

                _id = id;
                _batteryAmount = regionReward.NumberBatteries;
            
                GameObject rewardIcon = Instantiate(_batteryIconPrefab);
                rewardIcon.transform.SetParent(_rewardHolder.transform);
                rewardIcon.transform.localScale = Vector3.one;
                rewardIcon.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                
                // The count label is found by position in the prefab, as child 1 of child 0, so
                // the prefab hierarchy must keep that shape.
                rewardIcon.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = regionReward.NumberBatteries.ToString();
            }
            else if (regionReward.NumberCoins > 0)
            {
                _targetPositionXCollectAnimation = _rewardHolder.transform.parent.GetComponent<RectTransform>().anchoredPosition + new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0f);

                _id = id;
                _coinAmount = regionReward.NumberCoins;
            
                GameObject rewardIcon = Instantiate(_coinIconPrefab);
                rewardIcon.transform.SetParent(_rewardHolder.transform);
                rewardIcon.transform.localScale = Vector3.one;
                rewardIcon.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            
                rewardIcon.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = regionReward.NumberCoins.ToString();
            }
        }

        public void CollectReward()
        {
            // A divider holds either coins or batteries; either one is granted and saved here.
            if (_coinAmount > 0)
            {
                // The second argument is the coin count clamped to 1..30, so 50 coins gives 30 and
                // 5 coins gives 5.
                UiAnimations.instance.AnimateReceiveItemVertical(_rewardHolder.transform.position, Mathf.Clamp(_coinAmount, 1, 30), UiAnimations.RewardItem.Coins, _coinAmount, true);
                EconomyManager.Instance.IncreaseRoboCoins(_coinAmount, "LevelSelection", "NextRegionBonus");

                SavePickupToUserData();
            }
            else if (_batteryAmount > 0)
            {
                // Batteries are granted without the fly animation used for coins.
                EconomyManager.Instance.IncreaseBatteries(_batteryAmount);
                SavePickupToUserData();
            }

            // The collider is removed in every case, so the divider no longer takes 2D collider
            // hits after the first collect.
            Destroy(GetComponent<BoxCollider2D>());
            
            PlayCollectRewardAnimation();
        }
        
        void SavePickupToUserData()
        {
            // save reward in user data
            List<string> collectedRewards = UserDataManager.LevelSelectionRewards ?? new List<string>();

            collectedRewards.Add(_id);
            UserDataManager.LevelSelectionRewards = collectedRewards;
        }

        void PlayCollectRewardAnimation()
        {
            _rewardHolder.transform.parent.GetComponent<RectTransform>().anchoredPosition = _targetPositionXCollectAnimation;
            // Destroying the parent also removes the reward holder and its icon, since Unity
            // destroys child objects with their parent.
            Destroy(_rewardHolder.transform.parent.gameObject);
        }
    }
}
