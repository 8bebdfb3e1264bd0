/*
 * Stores player progress, settings and install metadata in Unity PlayerPrefs through static
 * properties, each tied to one key and returning a fixed default when that key is absent. The
 * MonoBehaviour lifecycle handles the bookkeeping. Awake counts the app start and stamps older
 * installs that lack a first-install version. Start records the first-install and current build
 * versions. Quit or focus loss flushes PlayerPrefs to disk. Collections are stored as strings
 * through Utility converters and read back as null if never written, and some setters also raise
 * analytics flags.
 */
using System;
using System.Collections.Generic;
using General.Util;
using MazeGame.Util.Logging;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MazeGame.Managers
{
	public class UserDataManager : Manager<UserDataManager>
	{
		/// <summary>
		/// Static guard that lets NumberOfAppStarts write its key at most once while this static
		/// state lives, whichever accessor reaches it first.
		/// </summary>
		private static bool _increasedAppStart = false;

		/// <summary>
		/// Becomes true in CheckBuildVersionUpdate on a first install or when the stored build
		/// differs from the running one. It is only meaningful after Start has run.
		/// </summary>
		public static bool CurrentBuildVersionChangedThisSession { get; private set; }

		private void Awake()
		{
			// Net effect is +1, not +2. Example: the stored value is 4. The getter writes 5, sets
			// the guard and returns 5. The increment then computes 6, but the setter returns
			// early, so 5 stays stored.
			NumberOfAppStarts++;
			// Must run before Start's CheckBuildVersionUpdate. Otherwise a returning player
			// without the first-install key would take the first-install branch there and be
			// stamped with the current build and today's date.
			InitAndMigrateUserData();
			// Reading CurrentBuildVersion writes the key if it is missing, so on a fresh install
			// this log line already seeds it with the running build.
			Debug.Log("CURRENTBUILDVERSION: " + CurrentBuildVersion);
			// The getter falls back to the running build without writing anything, so on a fresh
			// install this prints the current build before Start stores it.
			Debug.Log("BUILDVERSIONFIRSTINSTALL: " + BuildVersionAtFirstInstall);
		}

		private void Start()
		{
			// Start runs after every Awake, so the migration in InitAndMigrateUserData has already
			// taken effect.
			CheckBuildVersionUpdate();
		}

		private void OnApplicationQuit()
		{
			// Writes all pending PlayerPrefs changes to disk on quit.
			PlayerPrefs.Save();
		}

		private void OnApplicationFocus(bool focus)
		{
			Debug.Log($"OnApplicationPause UserDataManager: {focus}");
			// Also flushes to disk whenever focus is lost, so values changed during play are saved
			// without waiting for quit.
			if (!focus)
			{
				PlayerPrefs.Save();
			}
		}

		private void InitAndMigrateUserData()
		{
			// The key is missing but SessionNr shows earlier sessions, so this is an existing
			// player rather than a new install. Example: SessionNr is 3 and the key is absent, so
			// version 0 is stored. CheckBuildVersionUpdate then finds the key, skips its
			// first-install branch, and AppInstallDate stays empty.
			if (!PlayerPrefs.HasKey("BuildVersionAtFirstInstall") &&
			    SessionNr > 1)
			{
				BuildVersionAtFirstInstall = 0;
			}
		}

		private void CheckBuildVersionUpdate()
		{
			// Only a true first install reaches this branch, because InitAndMigrateUserData has
			// already written the key for players with earlier sessions.
			if (!PlayerPrefs.HasKey("BuildVersionAtFirstInstall"))
			{
				CurrentBuildVersionChangedThisSession = true;

				BuildVersionAtFirstInstall = AppSettings.CURRENT_BUILD_VERSION;

				// The date text is produced by DateTimeUtil, and readers of AppInstallDate must
				// parse it with the matching format.
				AppInstallDate = DateTimeUtil.DateTimeToStringPlayerPrefs(DateTime.Now);
			}

			// Example: the stored value is 41 and the build constant is 42, so 42 is written and
			// the session flag is set. Equal values leave both untouched.
			if (CurrentBuildVersion != AppSettings.CURRENT_BUILD_VERSION)
			{
				CurrentBuildVersion = AppSettings.CURRENT_BUILD_VERSION;
				CurrentBuildVersionChangedThisSession = true;
			}
		}

		public static int BuildVersionAtFirstInstall
		{
			// The fallback to the running build is returned without being saved, so HasKey stays
			// false until something assigns the property.
			get { return PlayerPrefs.GetInt("BuildVersionAtFirstInstall", AppSettings.CURRENT_BUILD_VERSION); }
			set { PlayerPrefs.SetInt("BuildVersionAtFirstInstall", value); }
		}

		public static int CurrentBuildVersion
		{
			get
			{
				// Unlike most getters here, this one persists its default on first read. Any later
				// comparison therefore sees the build that was running when the key was first
				// read.
				if (!PlayerPrefs.HasKey("CurrentBuildVersion"))
				{
					PlayerPrefs.SetInt("CurrentBuildVersion", AppSettings.CURRENT_BUILD_VERSION);
				}

				return PlayerPrefs.GetInt("CurrentBuildVersion");
			}
			set { PlayerPrefs.SetInt("CurrentBuildVersion", value); }
		}

		public static string AppInstallDate
		{
			// Empty when unset, which includes installs stamped with version 0 during migration.
			get { return PlayerPrefs.GetString("AppInstallDate", string.Empty); }
			set { PlayerPrefs.SetString("AppInstallDate", value); }
		}

		public static void OnBoardingAddStep(string step)
		{
			// Step names are concatenated with no separator, and adding the same step twice
			// appends it again.
			PlayerPrefs.SetString("OnBoardingActivity", PlayerPrefs.GetString("OnBoardingActivity", "") + step);
		}

		public static bool IsOnBoardingStepFinished(string step)
		{
			// A substring test. Example: after adding "Intro2", checking "Intro" also returns
			// true.
			if (PlayerPrefs.GetString("OnBoardingActivity", "").Contains(step))
			{
				return true;
			}

			return false;
		}

		public static int NumberOfAppStarts
		{
			get
			{
				// Whichever accessor runs first triggers the one-time increment from the stored
				// value. A default of 0 makes the first ever start count as 1.
				if (!_increasedAppStart)
				{
					NumberOfAppStarts = PlayerPrefs.GetInt("NumberOfAppStarts", 0) + 1;
				}

				return PlayerPrefs.GetInt("NumberOfAppStarts", 0);
			}
			set
			{
				// After the one-time write, every further assignment is ignored for the rest of
				// the run, including explicit resets.
				if (_increasedAppStart)
				{
					return;
				}

				_increasedAppStart = true;
				PlayerPrefs.SetInt("NumberOfAppStarts", value);
			}
		}

		public static string CurrentScenario
		{
			get
			{
				if (!PlayerPrefs.HasKey("CurrentScenario"))
				{
					return string.Empty;
				}

				return PlayerPrefs.GetString("CurrentScenario");
			}
			set
			{
				PlayerPrefs.SetString("CurrentScenario", value);
				// The analytics flag is raised on every assignment, even if the value is
				// unchanged.
				AnalyticsHandler.LogSelectedWorldScenario = true;
			}
		}

		public static int AcceptedPolicy
		{
			get
			{
				if (!PlayerPrefs.HasKey("AcceptedPolicy"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("AcceptedPolicy");
			}
			set { PlayerPrefs.SetInt("AcceptedPolicy", value); }
		}

		public static int SessionNr
		{
			get
			{
				if (!PlayerPrefs.HasKey("SessionNr"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("SessionNr");
			}
			set { PlayerPrefs.SetInt("SessionNr", value); }
		}

		public static int SoundMuted
		{
			get
			{
				// Reports muted (1) until PerformanceManager says the app has started, whatever
				// value is stored. This requires a PerformanceManager instance to exist.
				if (!Manager<PerformanceManager>.Instance.AppStarted)
				{
					return 1;
				}

				if (!PlayerPrefs.HasKey("SoundMuted"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("SoundMuted");
			}
			set { PlayerPrefs.SetInt("SoundMuted", value); }
		}

		public static int PlayerHasZoomed
		{
			get
			{
				if (!PlayerPrefs.HasKey("PlayerHasZoomed"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("PlayerHasZoomed");
			}
			set { PlayerPrefs.SetInt("PlayerHasZoomed", value); }
		}

		public static int CurrentStartDelayFirstTime
		{
			get
			{
				if (!PlayerPrefs.HasKey("StartDelayFirstTime"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("StartDelayFirstTime");
			}
			set { PlayerPrefs.SetInt("StartDelayFirstTime", value); }
		}

		public static int CurrentStartFreq
		{
			get
			{
				if (!PlayerPrefs.HasKey("CurrentStartFreq"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("CurrentStartFreq");
			}
			set { PlayerPrefs.SetInt("CurrentStartFreq", value); }
		}

		public static int MinSecInstallationPromoDone
		{
			get
			{
				if (!PlayerPrefs.HasKey("MinSecInstallationPromoDone"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("MinSecInstallationPromoDone");
			}
			set { PlayerPrefs.SetInt("MinSecInstallationPromoDone", value); }
		}

		public static int FirstBonusLevelUnlocked
		{
			get
			{
				if (!PlayerPrefs.HasKey("FirstBonusLevelUnlocked"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("FirstBonusLevelUnlocked");
			}
			set { PlayerPrefs.SetInt("FirstBonusLevelUnlocked", value); }
		}

		public static int ReceivedCoinsForSharingApp
		{
			get
			{
				if (!PlayerPrefs.HasKey("ReceivedCoinsForSharingApp"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("ReceivedCoinsForSharingApp");
			}
			set { PlayerPrefs.SetInt("ReceivedCoinsForSharingApp", value); }
		}

		public static bool NoAdsBought
		{
			get
			{
				if (!PlayerPrefs.HasKey("NoAdsBought"))
				{
					return false;
				}

				// Only a stored 1 counts as bought, and any other integer reads as false.
				if (PlayerPrefs.GetInt("NoAdsBought") != 1)
				{
					return false;
				}

				return true;
			}
			set { PlayerPrefs.SetInt("NoAdsBought", value ? 1 : 0); }
		}

		public static string PlayerCurrentLevelNumber
		{
			get
			{
				if (!PlayerPrefs.HasKey("PlayerCurrentLevelNumber"))
				{
					// Same default string that DeleteAllLevelRelatedSettings writes back.
					return "0,-1";
				}

				return PlayerPrefs.GetString("PlayerCurrentLevelNumber");
			}
			set { PlayerPrefs.SetString("PlayerCurrentLevelNumber", value); }
		}

		public static int MaximumUnlockedLevel
		{
			get
			{
				if (!PlayerPrefs.HasKey("MaximumUnlockedLevel"))
				{
					return 1;
				}

				return PlayerPrefs.GetInt("MaximumUnlockedLevel");
			}
			set { PlayerPrefs.SetInt("MaximumUnlockedLevel", value); }
		}

		public static int RocoinAmount
		{
			get
			{
				if (!PlayerPrefs.HasKey("RocoinAmount"))
				{
					// -1 marks a balance that was never stored, which keeps it distinct from a
					// saved balance of 0.
					return -1;
				}

				return PlayerPrefs.GetInt("RocoinAmount");
			}
			set { PlayerPrefs.SetInt("RocoinAmount", value); }
		}

		public static int BatteryAmount
		{
			get
			{
				if (!PlayerPrefs.HasKey("BatteryAmount"))
				{
					return EconomyManager.DEFAULT_BATTERY_AMOUNT;
				}

				return PlayerPrefs.GetInt("BatteryAmount");
			}
			set { PlayerPrefs.SetInt("BatteryAmount", value); }
		}

		public static int CurrentTutorialState
		{
			get
			{
				if (!PlayerPrefs.HasKey("CurrentTutorialState"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("CurrentTutorialState");
			}
			set { PlayerPrefs.SetInt("CurrentTutorialState", value); }
		}

		public static int CurrentTutorialType
		{
			get
			{
				if (!PlayerPrefs.HasKey("CurrentTutorialType"))
				{
					// -1 marks that no tutorial type was ever set.
					return -1;
				}

				return PlayerPrefs.GetInt("CurrentTutorialType");
			}
			set
			{
				PlayerPrefs.SetInt("CurrentTutorialType", value);
				AnalyticsHandler.LogTutorialScenario = true;
			}
		}

		public static int CurrentTutorialIndex
		{
			get
			{
				// The stored key name differs from the property name, so the key is
				// "CurrentTutorialNr".
				if (!PlayerPrefs.HasKey("CurrentTutorialNr"))
				{
					return 0;
				}

				return PlayerPrefs.GetInt("CurrentTutorialNr");
			}
			set { PlayerPrefs.SetInt("CurrentTutorialNr", value); }
		}

		public static string TimeFirstStartUp
		{
			get
			{
				if (!PlayerPrefs.HasKey("TimeFirstStartUp"))
				{
					return string.Empty;
				}

				return PlayerPrefs.GetString("TimeFirstStartUp");
			}
			set { PlayerPrefs.SetString("TimeFirstStartUp", value); }
		}

		public static string LastTimeRewardedVideo
		{
			get
			{
				if (!PlayerPrefs.HasKey("LastTimeRewardedVideo"))
				{
					return string.Empty;
				}

				return PlayerPrefs.GetString("LastTimeRewardedVideo");
			}
			set { PlayerPrefs.SetString("LastTimeRewardedVideo", value); }
		}

		public static string CurrentEquipedSkin
		{
			get
			{
				if (!PlayerPrefs.HasKey("CurrentEquipedSkin"))
				{
					return SkinManager.DEFAULT_SKIN;
				}

				return PlayerPrefs.GetString("CurrentEquipedSkin");
			}
			set { PlayerPrefs.SetString("CurrentEquipedSkin", value); }
		}

		/// <summary>
		/// Every list and dictionary property below follows this pattern. It returns null, not an
		/// empty collection, when the key is absent, and parses a fresh object on each read.
		/// Changes to a returned collection are therefore kept only if the whole collection is
		/// assigned back.
		/// </summary>
		public static List<string> SolutionsBoughtForLevels
		{
			get
			{
				if (!PlayerPrefs.HasKey("SolutionsBoughtForLevels"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("SolutionsBoughtForLevels"));
			}
			set { PlayerPrefs.SetString("SolutionsBoughtForLevels", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> CoinPickupsTakenLevels
		{
			get
			{
				if (!PlayerPrefs.HasKey("CoinPickupsTakenLevels"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("CoinPickupsTakenLevels"));
			}
			set { PlayerPrefs.SetString("CoinPickupsTakenLevels", Utility.ConvertStringListToString(value)); }
		}

		public static List<int> SkippedLevels
		{
			get
			{
				if (!PlayerPrefs.HasKey("SkippedLevels"))
				{
					return null;
				}

				return Utility.ConvertStringToIntList(PlayerPrefs.GetString("SkippedLevels"));
			}
			// Integer list variant, serialised through the int converters instead of the string
			// ones.
			set { PlayerPrefs.SetString("SkippedLevels", Utility.ConvertIntListToString(value)); }
		}

		public static List<string> ReceivedBonusLevelChests
		{
			get
			{
				if (!PlayerPrefs.HasKey("ReceivedBonusLevelChests"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("ReceivedBonusLevelChests"));
			}
			set { PlayerPrefs.SetString("ReceivedBonusLevelChests", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> LevelAlreadyStarted
		{
			get
			{
				if (!PlayerPrefs.HasKey("LevelAlreadyStarted"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("LevelAlreadyStarted"));
			}
			set { PlayerPrefs.SetString("LevelAlreadyStarted", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> BonusLevelAlreadyStarted
		{
			get
			{
				if (!PlayerPrefs.HasKey("BonusLevelAlreadyStarted"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("BonusLevelAlreadyStarted"));
			}
			set { PlayerPrefs.SetString("BonusLevelAlreadyStarted", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> BonusLevelFirstComplete
		{
			get
			{
				if (!PlayerPrefs.HasKey("BonusLevelFirstComplete"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("BonusLevelFirstComplete"));
			}
			set { PlayerPrefs.SetString("BonusLevelFirstComplete", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> LevelFinalCompleted
		{
			get
			{
				if (!PlayerPrefs.HasKey("LevelFinalCompleted"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("LevelFinalCompleted"));
			}
			set { PlayerPrefs.SetString("LevelFinalCompleted", Utility.ConvertStringListToString(value)); }
		}

		/// <summary>
		/// Dictionary variant, round-tripped through the int-dictionary converters. It is null when
		/// unset, like the lists.
		/// </summary>
		public static Dictionary<string, int> LevelAlreadyCompleted
		{
			get
			{
				if (!PlayerPrefs.HasKey("LevelAlreadyCompleted"))
				{
					return null;
				}

				return Utility.ConvertStringToIntDictionary(PlayerPrefs.GetString("LevelAlreadyCompleted"));
			}
			set { PlayerPrefs.SetString("LevelAlreadyCompleted", Utility.ConvertIntDictionaryToString(value)); }
		}

		public static List<string> CanOpenBonusLevelChests
		{
			get
			{
				if (!PlayerPrefs.HasKey("CanOpenBonusLevelChests"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("CanOpenBonusLevelChests"));
			}
			set { PlayerPrefs.SetString("CanOpenBonusLevelChests", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> CompletedBonusLevels
		{
			get
			{
				if (!PlayerPrefs.HasKey("CompletedBonusLevels"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("CompletedBonusLevels"));
			}
			set { PlayerPrefs.SetString("CompletedBonusLevels", Utility.ConvertStringListToString(value)); }
		}

		public static List<string> UnlockedSkins
		{
			get
			{
				if (!PlayerPrefs.HasKey("UnlockedSkins"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("UnlockedSkins"));
			}
			set { PlayerPrefs.SetString("UnlockedSkins", Utility.ConvertStringListToString(value)); }
		}

		public static Dictionary<string, int> AttemptsPerLevel
		{
			get
			{
				if (!PlayerPrefs.HasKey("AttemptsPerLevel"))
				{
					return null;
				}

				return Utility.ConvertStringToIntDictionary(PlayerPrefs.GetString("AttemptsPerLevel"));
			}
			set { PlayerPrefs.SetString("AttemptsPerLevel", Utility.ConvertIntDictionaryToString(value)); }
		}

		public static Dictionary<string, int> CompletesPerLevel
		{
			get
			{
				if (!PlayerPrefs.HasKey("CompletesPerLevel"))
				{
					return null;
				}

				return Utility.ConvertStringToIntDictionary(PlayerPrefs.GetString("CompletesPerLevel"));
			}
			set { PlayerPrefs.SetString("CompletesPerLevel", Utility.ConvertIntDictionaryToString(value)); }
		}

		public static Dictionary<string, int> AmountStarsPerLevel
		{
			get
			{
				if (!PlayerPrefs.HasKey("AmountStarsPerLevel"))
				{
					return null;
				}

				return Utility.ConvertStringToIntDictionary(PlayerPrefs.GetString("AmountStarsPerLevel"));
			}
			set { PlayerPrefs.SetString("AmountStarsPerLevel", Utility.ConvertIntDictionaryToString(value)); }
		}

		public static List<string> LevelSelectionRewards
		{
			get
			{
				if (!PlayerPrefs.HasKey("LevelSelectionRewards"))
				{
					return null;
				}

				return Utility.ConvertStringToStringList(PlayerPrefs.GetString("LevelSelectionRewards"));
			}
			set { PlayerPrefs.SetString("LevelSelectionRewards", Utility.ConvertStringListToString(value)); }
		}

		/// <summary>
		/// Only the six keys deleted here are removed. Other level data such as
		/// LevelAlreadyCompleted, SkippedLevels, AttemptsPerLevel and the started lists stay as
		/// they are.
		/// </summary>
		public static void DeleteAllLevelRelatedSettings()
		{
			PlayerPrefs.DeleteKey("AmountStarsPerLevel");

			PlayerPrefs.DeleteKey("LevelSelectionRewards");
			PlayerPrefs.DeleteKey("CompletedBonusLevels");
			PlayerPrefs.DeleteKey("CanOpenBonusLevelChests");
			PlayerPrefs.DeleteKey("ReceivedBonusLevelChests");
			PlayerPrefs.DeleteKey("CoinPickupsTakenLevels");

			// Writes the getter's default back explicitly rather than deleting the key.
			PlayerCurrentLevelNumber = "0,-1";
			// Stores 1000, not the getter's default of 1.
			MaximumUnlockedLevel = 1000;

			// Adds 250 coins through EconomyManager on every call, so repeated calls keep adding
			// to the balance.
			Manager<EconomyManager>.Instance.IncreaseRoboCoins(250, "Game", "NewAppInstall");
			// Stars per level were just deleted, so listeners are told that the star total
			// changed.
			Manager<StarManager>.Instance.StarAmountChangedNotification();
		}
	}

	/// <summary>
	/// Plain holder for a world number and a level number as public fields, with no behaviour of
	/// its own.
	/// </summary>
	public class WorldLevelInformation
	{
		public int World;

		public int Level;
	}
}
