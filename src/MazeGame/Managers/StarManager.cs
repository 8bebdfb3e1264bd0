/*
 * Stores the number of stars earned per level in a UserDataManager dictionary, keyed by
 * LevelManager.GetLevelKey. Each method creates the dictionary if it is null, so reads never fail
 * on a fresh profile. Every write raises OnChangeStarData. The total count leaves out bonus-level
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MazeGame.Managers
{
    public class StarManager : Manager<StarManager>
    {
        public delegate void OnStarDataChanged();

        public event OnStarDataChanged OnChangeStarData;

        /// <summary>
        /// Returns 0 for a level with no entry.
        /// </summary>
        public int GetStarAmountLevel(int levelNr, int bonusNr)
        {
            string levelKey = LevelManager.Instance.GetLevelKey(levelNr, bonusNr);

            if (UserDataManager.AmountStarsPerLevel == null)
            {
                UserDataManager.AmountStarsPerLevel = new Dictionary<string, int>();
            }

            if (UserDataManager.AmountStarsPerLevel.ContainsKey(levelKey))
            {
                return UserDataManager.AmountStarsPerLevel[levelKey];
            }

            return 0;
        }

        /// <summary>
        /// Overwrites the stored value whether the new count is higher or lower. Assigning the
        /// dictionary back sends it through the property setter before listeners are notified.
        /// </summary>
        public void SetStarAmountLevel(int levelNr, int bonusNr, int starAmount)
        {
            Debug.Log("set star amount! ");
            string levelKey = LevelManager.Instance.GetLevelKey(levelNr, bonusNr);

            if (UserDataManager.AmountStarsPerLevel == null)
            {
                UserDataManager.AmountStarsPerLevel = new Dictionary<string, int>();
            }

            var amountStarsPerLevel = UserDataManager.AmountStarsPerLevel;

            if (amountStarsPerLevel.ContainsKey(levelKey))
            {
                amountStarsPerLevel[levelKey] = starAmount;
            }
            else
            {
                amountStarsPerLevel.Add(levelKey, starAmount);
            }

            UserDataManager.AmountStarsPerLevel = amountStarsPerLevel;

            // notify listeners that the star amount has changed
            StarAmountChangedNotification();
        }

        public void StarAmountChangedNotification()
        {
            if (OnChangeStarData != null)
            {
                OnChangeStarData();
            }
        }

        /// <summary>
        /// Example: keys "1-3" (3 stars) and "1-3-2" (2 stars) give 3, because "1-3-2" splits into
        /// 3 parts and is skipped.
        /// </summary>
        public int GetAllReceivedStars()
        {
            var allStars = 0;
            if (UserDataManager.AmountStarsPerLevel == null)
            {
                UserDataManager.AmountStarsPerLevel = new Dictionary<string, int>();
                return 0;
            }

            foreach (KeyValuePair<string, int> item in UserDataManager.AmountStarsPerLevel)
            {
                // Keys are "world-level" or "world-level-bonus" (GetLevelKey): bonus levels are
                // left out of the total.
                if (item.Key.Split('-').Length <= 2)
                {
                    allStars += item.Value;
                }
            }

            return allStars;
        }

        #region Testing

        /// <summary>
        /// Sets 3 stars on levels 1 through MaximumUnlockedLevel with bonusNr -1. Each call raises
        /// OnChangeStarData, so the event fires once per level.
        /// </summary>
        public void GetAllStars()
        {
            for (var i = 0; i < UserDataManager.MaximumUnlockedLevel; i++)
            {
                SetStarAmountLevel((i + 1), -1, 3);
            }
        }

        #endregion
    }
}
