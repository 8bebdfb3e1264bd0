/*
 * Lays out one world's level map at runtime. Build instantiates track prefabs and fills each slot
 * with a level button, the closing chest, or nothing. It sets each button's state from the unlock
 * progress, and for levels that have bonus levels it calls CreateBonusButtonsTrack to hang a bonus
 * column and chest off that button. While filling slots it records the zero-based index of each
 * level that opens a region. After the loop it forces a canvas layout, lets SetPath draw the
 * tracks and CreateRegions draw the region bands, then hands the recorded starts to
 * WorldLevelDefinitionManager.
 */
using System.Collections.Generic;
using General.Util;
using MazeGame.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
	/// <summary>
	/// Builds the level map of one world: tracks of normal level buttons, a closing chest, bonus
	/// side tracks, mechanic tooltips and region bands. Each Build records the region starts anew.
	/// </summary>
	public class LevelSelectionBuilder : MonoBehaviour
	{

		[SerializeField] private RegionBuilder _regionBuilder;
		[SerializeField] private MechanicTooltipBuilder _mechanicTooltipBuilder;
		[SerializeField] private LevelRewardPickupBuilder _levelRewardPickupBuilder;
		[SerializeField] private GameObject _normalLevelTrackPrefab;
		[SerializeField] private Transform _levelsContent;

		[SerializeField] private GameObject _bonusStartLinePrefab, _bonusStraightLinePrefab, _chestPrefab, _bonusWarningPrefab, _bonusExtraWaypoint, _bonusButtonPrefab;
		/// <summary>
		/// Only this point's world position is read; its x is the column where every bonus
		/// waypoint, line, button and chest is placed.
		/// </summary>
		[SerializeField] private RectTransform _bonusLevelsReferencePoint;

		[SerializeField] private Sprite _unlockedLockIcon;
		[SerializeField] private Color _textEnabledColor, _textDisabledColor;

		private const string TAG_BTN_IMG = "LsBtnImg";
		private const string TAG_BTN_TXT = "LsBtnTxt";
		private const string TAG_BTN_BONUS = "LsBonusBtn";
		private const string TAG_CHEST = "LsChest";
		private const string TAG_NORMAL_TRACK = "LsNormalTrack";

		/// <summary>
		/// Zero-based indexes of the levels that open a new region, in level order. Build refills
		/// it, CreateRegions turns each entry into a band, and the same list is passed to
		/// WorldLevelDefinitionManager.
		/// </summary>
		private List<int> _indexOfLevelsOfEachRegion = new List<int>();

		
		public List<GameObject> Build(int currentWorld, LevelSelectionScreen levelSelection)
		{
			_regionBuilder.Initialize();
			_indexOfLevelsOfEachRegion.Clear();

			List<GameObject> levelButtonObjects = new List<GameObject>();
			// Starts at -1 so the first level flagged as a new region becomes region 0; levels
			// before any flagged level keep -1.
			int regionCounter = -1;
			int amountOfLevels = Manager<WorldLevelDefinitionManager>.Instance.GetNumberOfLevelsInWorld(currentWorld);
			var selectionRewards = UserDataManager.LevelSelectionRewards;

			//The +1 is for the chest at the end
			int amountOfTracks = Mathf.CeilToInt((amountOfLevels + 1) / 8f);

			// The division by 8 assumes eight level slots per track prefab. The chest slot is
			// added to the level count and rounded up to whole tracks: 20 levels give 21 slots and
			// 3 tracks (24 slots), so 3 slots end up hidden.
			for (int trackIndex = 0; trackIndex < amountOfTracks; trackIndex++)
			{
				GameObject levelTrack = Instantiate(_normalLevelTrackPrefab);
				levelTrack.transform.SetParent(_levelsContent);
				levelTrack.transform.localScale = Vector3.one;

				// Only the array's length is used: child count minus the two line children is the
				// number of level slots per track.
				GameObject[] children = new GameObject[levelTrack.transform.childCount];
				//the first 2 are line end and start
				for (int levelInd = 2; levelInd < children.Length; levelInd++)
				{
					// Slots are numbered continuously across tracks: with 8 slots per track, track
					// 1 at child 4 gives 1*8 + 2 = 10, shown as level 11.
					int indexOfLevel = (trackIndex * (children.Length - 2)) + (levelInd - 2);
					string partOfLevelTitle = (indexOfLevel + 1).ToString();
					// This key is checked against UserDataManager.LevelSelectionRewards so that a
					// pickup already collected is not spawned again.
					string levelKeyForRewardPickup = currentWorld + "-" + indexOfLevel + "-Pickup";
					LevelSelectionLevelButton normalLevelComponent = levelTrack.transform.GetChild(levelInd).GetComponent<LevelSelectionLevelButton>();
					normalLevelComponent.SetLevelName(partOfLevelTitle);
					normalLevelComponent.LevelNr = indexOfLevel + 1;
					normalLevelComponent.BonusNr = 0;

					if (indexOfLevel < amountOfLevels)
					{
						levelButtonObjects.Add(normalLevelComponent.gameObject);
						// Progress rule: levels below MaximumUnlockedLevel are done (skipped or
						// finished), the one equal to it is unlocked, and later ones are locked.
						// With MaximumUnlockedLevel 5, levels 1 to 4 are done, 5 is playable, and
						// 6 onward are locked.
						if (indexOfLevel+1 < UserDataManager.MaximumUnlockedLevel)
						{
							if (Manager<LevelManager>.Instance.GetSkippedLevel(indexOfLevel + 1))
							{
								normalLevelComponent.Skip();
							}
							else
							{
								normalLevelComponent.Finish();
							}
						}
						else if (indexOfLevel+1 == UserDataManager.MaximumUnlockedLevel)
						{
							normalLevelComponent.Unlock(0);
						}
						else
						{
							normalLevelComponent.Lock();
						}

						//Get rewards and if the reward isn't already collected, make a pickupobject
						if (indexOfLevel != amountOfLevels - 1)
						{
							// The last level never gets a pickup. For the others, a null collected
							// set counts as nothing collected.
							var rewardData = Manager<WorldLevelDefinitionManager>.Instance.GetRewardData(currentWorld, indexOfLevel + 1, 0);
							if (rewardData != null)
							{
								if (selectionRewards == null || !selectionRewards.Contains(levelKeyForRewardPickup))
								{
									_levelRewardPickupBuilder.CreatePickup(rewardData, normalLevelComponent.gameObject, levelKeyForRewardPickup);
								}
							}
						}

						//Get unlocked mechanic and if the level unlocks a mechanic, make a tooltip
						var unlocksMechanic = Manager<WorldLevelDefinitionManager>.Instance.GetUnlockMechanic(currentWorld, indexOfLevel + 1);
						if (unlocksMechanic != WorldLevelDefinitionManager.UnlocksMechanic.None)
						{
							_mechanicTooltipBuilder.CreateTooltip(normalLevelComponent.gameObject, unlocksMechanic);
						}


						// A flagged level records its index and advances the counter, so it and
						// the following levels up to the next flag share this region number.
						if (Manager<WorldLevelDefinitionManager>.Instance.IsLevelInNewRegion(currentWorld, indexOfLevel + 1))
						{
							_indexOfLevelsOfEachRegion.Add(indexOfLevel);
							regionCounter++;
						}
						// regionCounter is declared outside the loop, so the click listener
						// captures this per-iteration copy instead of the counter's final value.
						int copyIndexOfRegion = regionCounter;

						normalLevelComponent.transform.GetComponent<Button>().onClick.AddListener(() => levelSelection.BtnLevelSelectLevel(indexOfLevel + 1, -1, copyIndexOfRegion));
						normalLevelComponent.RegionNr = copyIndexOfRegion;

						int amountOfBonusLevelsNeeded = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(currentWorld, indexOfLevel + 1).BonusLevels.Count;
						if (amountOfBonusLevelsNeeded > 0)
						{
							// Forces layout so the button's world position is current, because
							// CreateBonusButtonsTrack places the bonus column from it.
							Canvas.ForceUpdateCanvases();
							CreateBonusButtonsTrack(currentWorld, indexOfLevel, normalLevelComponent.gameObject, regionCounter, amountOfBonusLevelsNeeded, levelSelection, Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(currentWorld, indexOfLevel + 1).StarsNeedPercentage);
							normalLevelComponent.SetIsBonusStartTrack(Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(currentWorld, indexOfLevel + 1).StarsNeedPercentage, _unlockedLockIcon);
						}
					}
					else if (indexOfLevel == amountOfLevels)
					{
						// The slot right after the last level holds the chest. Adding it makes it
						// the final entry, which CreateRegions and the barrier use as the end of
						// the map.
						levelButtonObjects.Add(normalLevelComponent.gameObject);
						//CHEST
						string levelKeyForChest = Manager<LevelManager>.Instance.GetLevelKey(Manager<WorldLevelDefinitionManager>.Instance.GetLevelsFromWorld(currentWorld).Count, -1, true);
						GameObject chest = Instantiate(_chestPrefab);
						chest.transform.parent = normalLevelComponent.transform;
						// The slot's own level button is disabled; the chest sits at its centre at
						// unit scale.
						normalLevelComponent.GetComponent<LevelSelectionLevelButton>().DisableButton();

						chest.transform.localPosition = Vector3.zero;
						chest.transform.localScale = new Vector3(1f, 1f, 1f);
						chest.GetComponent<ChestItemLevelSelection>().Initialize(levelKeyForChest, currentWorld, Manager<WorldLevelDefinitionManager>.Instance.GetLevelsFromWorld(currentWorld).Count, -1);
					}
					else
					{
						// Slots beyond the chest are hidden and left out of the returned list, so
						// the list stays indexed by level number minus one.
						normalLevelComponent.gameObject.SetActive(false);
					}
				}
			}
			// Layout is forced again so that SetPath and CreateRegions read final button
			// positions.
			Canvas.ForceUpdateCanvases();
			SetPath(levelButtonObjects, true);
			CreateRegions(currentWorld, levelButtonObjects);

			Manager<WorldLevelDefinitionManager>.Instance.SetIndexOfLevelRegions(_indexOfLevelsOfEachRegion);
			return levelButtonObjects;
		}

		/// <summary>
		/// Tracks fully behind the highest unlocked level get a solid line, and the track holding
		/// it animates from its first slot to that level; later tracks stay dotted. Example:
		/// MaximumUnlockedLevel 11 gives (11-1)/8 = 1 full track, so track 0 is solid and track 1
		/// animates from level 9 (button index 8) to level 11 (index 10).
		/// </summary>
		public void SetPath(List<GameObject> levelButtons, bool fromStart)
		{
			int currentLevelNr = UserDataManager.MaximumUnlockedLevel;
			//Set the track from the start till current level
			int amountOfFullPathTracks = Mathf.FloorToInt((currentLevelNr - 1) / 8);
			int currentLevelNrTrack = (amountOfFullPathTracks) * 8 + 1;

			// Tracks are found by tag under the grandparent of the first button, the content that
			// holds every track, so levelButtons must not be empty.
			List<GameObject> tracks = Utility.GetChildObjectsWithTag(TAG_NORMAL_TRACK, levelButtons[0].transform.parent.parent.gameObject);
			// When the player's current level string equals "0,-1", every track is shown dotted
			// with no solid part.
			if (UserDataManager.PlayerCurrentLevelNumber != "0,-1")
			{
				for (int i = 0; i < tracks.Count; i++)
				{
					LevelSelectionPath track = tracks[i].GetComponent<LevelSelectionPath>();
					if (i < amountOfFullPathTracks)
					{
						track.EnableOnlyLinePath();
					}
					else if (i == amountOfFullPathTracks)
					{
						// Both lookups index the list by level number minus one, so
						// MaximumUnlockedLevel must not exceed the list's length.
						var firstButton = levelButtons[currentLevelNrTrack - 1];
						var secondButton = levelButtons[currentLevelNr - 1];
						track.AnimateLinePathMask(0, firstButton, secondButton, false, true);
					}
					else
					{
						track.EnableOnlyDottedPath();
					}
				}
			}
			else
			{
				for (int i = 0; i < tracks.Count; i++)
				{
					tracks[i].GetComponent<LevelSelectionPath>().EnableOnlyDottedPath();
				}
			}
		}

		/// <summary>
		/// Hangs a vertical column of bonus buttons and a closing chest off one level button, at
		/// the reference point's x. The four prefab children (start, straight, warning and end
		/// line) are repositioned first. The first button is then placed from the end line and each
		/// later one from the previous button's XPosNextBonus marker, so the order matters.
		/// amountOfBonusLevels must be at least 1, because the chest reads the last array entry.
		/// </summary>
		private void CreateBonusButtonsTrack(int currentWorld, int indexOfBonusParent, GameObject parent, int indexOfRegion, int amountOfBonusLevels, LevelSelectionScreen levelSelection, float percentageNeeded)
		{
			Canvas.ForceUpdateCanvases();
			GameObject extraPoint = Instantiate(_bonusExtraWaypoint);
			extraPoint.transform.SetParent(parent.transform);
			extraPoint.transform.localScale = Vector3.one;
			// The waypoint sits at the bonus column x and the parent's height. As first sibling it
			// renders behind the parent's other children.
			extraPoint.transform.position = new Vector3(_bonusLevelsReferencePoint.position.x, parent.transform.position.y);
			extraPoint.transform.SetSiblingIndex(0);

			GameObject bonusTrack = Instantiate(_bonusStartLinePrefab);
			bonusTrack.transform.SetParent(parent.transform);
			bonusTrack.transform.localScale = new Vector3(1f, 1f, 1f);
			bonusTrack.transform.position = _bonusLevelsReferencePoint.transform.position;
			// World position comes from the reference point, then local y is reset to 0 so the
			// track stays level with the parent button.
			bonusTrack.transform.localPosition = new Vector3(bonusTrack.transform.localPosition.x, 0f, 0f);
			bonusTrack.transform.SetAsFirstSibling();

			//start line
			Transform startLine = bonusTrack.transform.GetChild(0);
			startLine.position = new Vector3(parent.transform.position.x, startLine.position.y, startLine.position.z);
			var startLineMask = startLine.GetComponent<RectTransform>();
			Vector2 originalMaskSize = startLineMask.sizeDelta;
			// The mask is widened to the screen width so the start line can span from the parent
			// button to the bonus column.
			startLineMask.sizeDelta = new Vector2(Screen.width, originalMaskSize.y);
			Transform startLineRef = startLine.GetChild(0);
			startLineRef.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, startLineRef.position.y, startLineRef.position.z);

			//start straight line
			Transform startStraightLine = bonusTrack.transform.GetChild(1);
			startStraightLine.position = new Vector3(parent.transform.position.x, startStraightLine.position.y, startStraightLine.position.z);
			startStraightLine.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 9);
			Transform startStraightLineRef = startStraightLine.GetChild(0);
			startStraightLineRef.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, startStraightLineRef.position.y, startLineRef.position.z);

			//bonus warning line
			Transform bonusWarningLine = bonusTrack.transform.GetChild(2);
			bonusWarningLine.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, bonusWarningLine.position.y, bonusWarningLine.position.z);
			//end line
			Transform endLine = bonusTrack.transform.GetChild(3);
			endLine.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, endLine.position.y, endLine.position.z);

			GameObject[] bonusObjects = new GameObject[amountOfBonusLevels];
			bool unlockedBonusStart = false;
			// Stars needed are three per level up to the parent, times the percentage, truncated
			// to an int: level 10 at 50% needs 10*3*0.5 = 15.
			int starsNeededForBonusStart = (int)((indexOfBonusParent + 1) * 3 * (percentageNeeded / 100));
			// The column opens only when the parent level is below MaximumUnlockedLevel and the
			// total received stars reach the threshold.
			if (indexOfBonusParent + 1 < UserDataManager.MaximumUnlockedLevel && Manager<StarManager>.Instance.GetAllReceivedStars() >= starsNeededForBonusStart)
			{
				unlockedBonusStart = true;
			}

			// Lets only the first incomplete bonus level unlock. Completed ones are finished
			// wherever they sit, and later incomplete ones keep the prefab's state.
			bool hasUnlocked = false;
			for (int i = 0; i < amountOfBonusLevels; i++)
			{
				// A for-loop variable is shared by all iterations, so the listener captures this
				// copy instead.
				int index = i;

				var key = Manager<LevelManager>.Instance.GetLevelKey(indexOfBonusParent + 1, index + 1, true);

				GameObject createdObject = Instantiate(_bonusButtonPrefab);
				LevelSelectionBonusLevelButton bonusLevelButton = createdObject.GetComponent<LevelSelectionBonusLevelButton>();
				bonusLevelButton.LevelNr = indexOfBonusParent + 1;
				bonusLevelButton.BonusNr = index + 1;
				bonusLevelButton.transform.GetComponent<Button>().onClick.AddListener(() => levelSelection.BtnLevelSelectLevel(indexOfBonusParent + 1, index + 1, indexOfRegion));

				bonusObjects[i] = bonusLevelButton.gameObject;

				var bonusLevelImage = Utility.GetChildWithName("imgBonusLevel", bonusLevelButton.gameObject);
				float imageHeight = Utility.ConvertFromReferenceHeight(bonusLevelImage.GetComponent<RectTransform>().sizeDelta.y);

				// The label joins the parent level and the bonus number: level 10's second bonus
				// shows "10-2".
				Utility.GetChildObjectWithTag(TAG_BTN_TXT, bonusLevelButton.gameObject).GetComponent<TextMeshProUGUI>().text = (indexOfBonusParent + 1) + "-" + bonusLevelButton.BonusNr;
				bonusLevelButton.transform.SetParent(parent.transform);
				bonusLevelButton.transform.localScale = Vector3.one;

				var bonusLevelComplete = Manager<LevelManager>.Instance.GetCompletedBonusLevel(key);
				//first level button of bonus track
				if (index == 0)
				{
					// The first button is a quarter image height above the end line; later ones
					// are half an image height above the previous button's XPosNextBonus marker.
					bonusLevelButton.transform.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, endLine.position.y + (imageHeight / 4), bonusLevelButton.transform.position.z);

					if (unlockedBonusStart)
					{
						// Opening the column also draws the path from the parent button to the end
						// line.
						parent.GetComponent<LevelSelectionNormalLevelButton>().EnablePathToFirstBonusLevelButton(endLine.gameObject);

						if (bonusLevelComplete)
						{
							bonusLevelButton.Finish();
							bonusLevelButton.EnablePath();
						}
						else if (!hasUnlocked)
						{
							bonusLevelButton.Unlock(0);
							hasUnlocked = true;
						}
					}
				}
				else if (index < amountOfBonusLevels)
				{
					GameObject previousButton = bonusObjects[i - 1];
					GameObject nextWayPoint = Utility.GetChildWithName("XPosNextBonus", previousButton);
					Vector3 nextWayPointPos = nextWayPoint.transform.position;
					bonusLevelButton.transform.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, nextWayPointPos.y + (imageHeight / 2), bonusLevelButton.transform.position.z);

					if (unlockedBonusStart)
					{
						if (bonusLevelComplete)
						{
							bonusLevelButton.Finish();
							bonusLevelButton.EnablePath();
						}
						else if (!hasUnlocked)
						{
							bonusLevelButton.Unlock(0);
							hasUnlocked = true;
						}
					}
				}
			}

			//Calculate position of chest
			GameObject lastBonusObject = bonusObjects[bonusObjects.Length - 1];
			// The chest goes half its scaled image height above the last bonus button's marker.
			// Its key uses the bonus count as the bonus number.
			GameObject lastBonusObjectRefPos = Utility.GetChildWithName("XPosNextBonus", lastBonusObject);
			var refPos = lastBonusObjectRefPos.transform.position;
			string levelKeyForChest = Manager<LevelManager>.Instance.GetLevelKey(indexOfBonusParent + 1, amountOfBonusLevels, true);
			GameObject chest = Instantiate(_chestPrefab);
			chest.GetComponent<ChestItemLevelSelection>().Initialize(levelKeyForChest, currentWorld, indexOfBonusParent + 1, amountOfBonusLevels);
			chest.transform.SetParent(parent.transform);
			chest.transform.localScale = Vector3.one;
			var chestScaledHeight = Utility.ConvertFromReferenceHeight(Utility.GetChildWithName("imgChest", chest).GetComponent<RectTransform>().sizeDelta.y);
			chest.transform.position = new Vector3(_bonusLevelsReferencePoint.transform.position.x, refPos.y + chestScaledHeight / 2, chest.transform.position.z);
		}

		/// <summary>
		/// Draws one band per recorded region start, from the pickup panel of the button before
		/// that start to the panel before the next start. The first band reaches up to
		/// Screen.height and the last down to the final button. With only one region start, that
		/// band runs from Screen.height to the final button.
		/// </summary>
		private void CreateRegions(int currentWorld, List<GameObject> levelButtons)
		{
			// Screen width is converted with the reference-height conversion, and the same value
			// goes to every CreateRegion call.
			float scaledReferenceScreenWidth = Utility.ConvertToReferenceHeight(Screen.width);
			float startPosY = 0f;
			float endPosY = 0f;
			int levelReferenceForRegionText = 0;
			int i = 0;

			for (i = 0; i < _indexOfLevelsOfEachRegion.Count; i++)
			{
				if (i == 0)
				{
					levelReferenceForRegionText = _indexOfLevelsOfEachRegion[i];

					// With only one start there is no next entry, so the band ends at the final
					// button, the chest slot.
					int nextRegionIndex = i + 1 < _indexOfLevelsOfEachRegion.Count ? _indexOfLevelsOfEachRegion[i + 1] : levelButtons.Count - 1;
					GameObject nextRegionButton = levelButtons[nextRegionIndex];

					startPosY = Screen.height;
					endPosY = Utility.GetChildWithName("pnlRewardPickupItem", nextRegionButton).transform.position.y;
				}
				else if (i == _indexOfLevelsOfEachRegion.Count - 1)
				{
					levelReferenceForRegionText = _indexOfLevelsOfEachRegion[i];

					// A region starting at index 8 begins at the pickup panel of levelButtons[7].
					// Starts after the first therefore must be at least 1.
					int currentButtonIndex = levelReferenceForRegionText - 1;
					GameObject currentButton = levelButtons[currentButtonIndex];

					startPosY = Utility.GetChildWithName("pnlRewardPickupItem", currentButton).transform.position.y;
					endPosY = Utility.GetChildWithName("pnlRewardPickupItem", levelButtons[levelButtons.Count - 1]).transform.position.y;
				}
				else if (i < _indexOfLevelsOfEachRegion.Count - 1)
				{
					levelReferenceForRegionText = _indexOfLevelsOfEachRegion[i];

					// The band ends at the pickup panel of the button at the next recorded start.
					int nextRegionIndex = _indexOfLevelsOfEachRegion[i + 1];
					GameObject nextRegionButton = levelButtons[nextRegionIndex];

					int currentButtonIndex = levelReferenceForRegionText - 1;
					GameObject currentButton = levelButtons[currentButtonIndex];
					startPosY = Utility.GetChildWithName("pnlRewardPickupItem", currentButton).transform.position.y;
					endPosY = Utility.GetChildWithName("pnlRewardPickupItem", nextRegionButton).transform.position.y;
				}

				// i is passed as the region's position in the recorded list.
				_regionBuilder.CreateRegion(levelReferenceForRegionText, currentWorld, scaledReferenceScreenWidth, i, startPosY, endPosY);
			}

			Transform lastLevelButtonTransform = levelButtons[levelButtons.Count - 1].transform;
			// The barrier is attached to the final entry, the chest slot.
			_regionBuilder.CreateBarrier(lastLevelButtonTransform);
		}
	}
}
