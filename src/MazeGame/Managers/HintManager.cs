/*
 * Records and checks which levels have had their solution bought, using a string key per level
 * stored in UserDataManager.SolutionsBoughtForLevels. Both methods build the key the same way, so
 * they must stay in step for a check to find a recorded entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MazeGame.Managers
{
	public class HintManager : Manager<HintManager>
	{
		[SerializeField] GameObject _hintBadgeParent;
		public GameObject HintBadgeParent
		{
			get { return _hintBadgeParent; }
		}

		public void SetHintAlreadyUsed (int levelNr,int bonusNr = 0)
        {
			// Any bonusNr below 1 means no bonus, so level 5 gives "5" while level 5 with bonus 2
			// gives "5-2".
			string levelKey = bonusNr < 1 ? levelNr.ToString() : (levelNr + "-" + bonusNr);
			if (UserDataManager.SolutionsBoughtForLevels == null)
				UserDataManager.SolutionsBoughtForLevels = new List<string>();
			// The Contains check keeps the list free of duplicate keys when a hint is recorded
			// twice.
			if (!UserDataManager.SolutionsBoughtForLevels.Contains(levelKey))
            {
				List<string> solutionsBought = UserDataManager.SolutionsBoughtForLevels;
				solutionsBought.Add(levelKey);
				UserDataManager.SolutionsBoughtForLevels = solutionsBought;
			}
		}

		public bool IsHintAlreadyUsed(int levelNr, int bonusNr = 0)
		{
			string levelKey = bonusNr < 1 ? levelNr.ToString() : (levelNr + "-" + bonusNr);

			return (UserDataManager.SolutionsBoughtForLevels != null && UserDataManager.SolutionsBoughtForLevels.Contains(levelKey));
        }		
	}
}
