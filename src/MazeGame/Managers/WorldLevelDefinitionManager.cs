/*
 * Picks a scenario by weighted chance, loads its world and level layout from a JSON text asset
 * under Levels/, and answers lookups about worlds, levels, bonus levels, regions and rewards. The
 * scenario name lives in UserDataManager.CurrentScenario; LoadScenarioInformation fills it through
 * ChooseScenario when it is empty, then parses the matching asset into a Scenario. The
 * CurrentScenario getter calls that load on first access, so every lookup below can trigger it.
 * World and level arguments are 1-based positions in WorldOrder and Levels, and bonus levels hang
 * off their parent level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using General.Util;
using Utils;

namespace MazeGame.Managers
{
    public class WorldLevelDefinitionManager : Manager<WorldLevelDefinitionManager>
    {
        #region scenario percentages
        /// <summary>
        /// Chance to play scenario A.
        /// </summary>
        [Header("All scenario percentages combined can't exceed 1.0f")]
        [SerializeField] private double _chanceToGetScenarioAInPercentage;

        /// <summary>
        /// Chance to play scenario B.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioBInPercentage;

        /// <summary>
        /// Chance to play scenario C.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioCInPercentage;

        /// <summary>
        /// Chance to play scenario D.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioDInPercentage;

        /// <summary>
        /// Chance to play scenario E.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioEInPercentage;

        /// <summary>
        /// Chance to play scenario F.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioFInPercentage;

        /// <summary>
        /// Chance to play scenario G.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioGInPercentage;

        /// <summary>
        /// Chance to play scenario H.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioHInPercentage;

        /// <summary>
        /// Chance to play scenario I.
        /// </summary>
        [SerializeField] private double _chanceToGetScenarioIInPercentage;
        #endregion

        /// <summary>
        /// Stays null until LoadScenarioInformation runs; the property getter checks it to decide
        /// whether to load.
        /// </summary>
        private Scenario _currentScenario;

        public Scenario CurrentScenario
        {
            get
            {
                // Lazy load: the first read parses the JSON asset and may also pick and store a
                // scenario name, with the side effects of ChooseScenario.
                if (this._currentScenario == null)
                {
                    this.LoadScenarioInformation();
                }

                return this._currentScenario;
            }

            private set { this._currentScenario = value; }
        }

        /// <summary>
        /// Assigned only through SetIndexOfLevelRegions and not read anywhere in this class.
        /// </summary>
        public List<int> IndexOfLevelsOfNewRegion { get; private set; }

        public void LoadScenarioInformation()
        {
            // An empty stored name means no scenario has been chosen yet, so one is picked and
            // stored before the asset is read.
            if (UserDataManager.CurrentScenario == string.Empty)
            {
                this.ChooseScenario();
            }

            string scenarioName = UserDataManager.CurrentScenario;
            // The asset path is built from the stored name, for example "scenarioC" gives
            // Levels/scenarioC; if no such asset exists, Load returns null and reading text
            // throws.
            string scenarioFile = Resources.Load<TextAsset>($"Levels/{scenarioName}").text;
            this.CurrentScenario = JsonUtility.FromJson<Scenario>(scenarioFile);
            Debug.Log($"CURRENT SCENARIO: {CurrentScenario.CurrentScenarioType}");

            // Runs after CurrentScenario is set, because the duplicate check reads levels through
            // it.
            this.CheckForDuplicateLevels();
        }
        
        public void ChooseScenario()
        {
            string newScenario;
            // A non-empty stored scenario is kept unless its weight has been set to exactly 0.
            if (UserDataManager.CurrentScenario != string.Empty)
            {
                newScenario = UserDataManager.CurrentScenario;
                if (this.IsScenarioChanged())
                {
                    // Progress is reset before a replacement is drawn, because the old progress
                    // belongs to a layout that is being dropped.
                    Manager<LevelManager>.Instance.ResetLevelProgress();
                    Manager<MenuManager>.Instance.TopBar.ResetProgress();

                    newScenario = this.ChooseRandomScenario();
                }
            }
            else
            {
                newScenario = this.ChooseRandomScenario();
            }

            // Written back in every case, including when the stored name was kept unchanged.
            UserDataManager.CurrentScenario = newScenario;
        }

        public void SetIndexOfLevelRegions(List<int> newIndexes)
        {
            // Stores the caller's list reference as is, so later changes the caller makes to that
            // list show through this property.
            this.IndexOfLevelsOfNewRegion = newIndexes;
        }
        
        /// <summary>
        /// Get the region of a level, including ALL individual bonus level "regions"
        /// </summary>
        public int GetRegionOfLevel(string levelName)
        {
            // Starts at -1 so the first level flagged IsNewRegion moves the count to region 0.
            // Levels before any flagged level report -1.
            int regionOfLevel = -1;
            foreach(WorldDefinition worldDefinition in this.CurrentScenario.WorldOrder)
            {
                foreach(LevelDefinitionData levelDefData in worldDefinition.Levels)
                {
                    if (levelDefData.IsNewRegion)
                    {
                        // The count rises before the name test, so a level that opens a region
                        // already belongs to it. With levels L1 (new), L2, L3 (new), L2 gives 0
                        // and L3 gives 1.
                        regionOfLevel++;
                    }
                    
                    if (levelDefData.Name == levelName) return regionOfLevel;
                    if (levelDefData.BonusLevels != null)
                    {
                        foreach (BonusDefinitionData bonusDef in levelDefData.BonusLevels)
                        {
                            // A bonus level takes the region of the main level that holds it.
                            if (bonusDef.Name == levelName) return regionOfLevel;
                        }
                    }
                }
            }

            // A name that is not found returns the number of flagged levels minus one, not a
            // separate not-found value.
            return regionOfLevel;
        }
        
        /// <summary>
        /// Returns -1 when there are no more bonus levels
        /// </summary>
        public int GetStarsNeededNextBonusTrack(int fromLevelNr)
        {
            // Counts main levels across all worlds in order, so level 2 of world 2 after a 5-level
            // world 1 is 7; bonus levels are not counted.
            int levelCounter = 0;
            foreach(WorldDefinition worldDefinition in this.CurrentScenario.WorldOrder)
            {
                foreach(LevelDefinitionData levelDefData in worldDefinition.Levels)
                {
                    levelCounter++;
                    
                    //if this is the next level with a bonus track
                    if (levelCounter >= fromLevelNr && levelDefData.BonusLevels != null && levelDefData.BonusLevels.Count > 0 && levelDefData.StarsNeedPercentage > 0f)
                    {
                        // Uses the cumulative position of the matching level. With
                        // StarsNeedPercentage 50 at position 10: 50 / 100 * 10 * 3 = 15, and
                        // FloorToInt keeps 15. With 33 at position 5: 0.33 * 15 = 4.95, floored to
                        // 4.
                        return Mathf.FloorToInt(levelDefData.StarsNeedPercentage / 100f * levelCounter * 3);
                    }
                }
            }

            return -1;
        }

        public int GetParentLevelNumberOfLevelName(string levelName)
        {
            foreach(WorldDefinition worldDefinition in this.CurrentScenario.WorldOrder)
            {
                // Reset for each world, so the result is the level's position within its own
                // world, and the world itself is not returned; the first match in world order
                // wins.
                int levelNr = 0;
                foreach(LevelDefinitionData levelDefData in worldDefinition.Levels)
                {
                    levelNr++;
                    if (levelDefData.Name == levelName) return levelNr;
                    if (levelDefData.BonusLevels != null)
                    {
                        foreach (BonusDefinitionData bonusDef in levelDefData.BonusLevels)
                        {
                            // For a bonus level the parent level's number is returned.
                            if (bonusDef.Name == levelName) return levelNr;
                        }
                    }
                }
            }

            return -1;
        }

        public int GetBonusLevelNumberOfLevelName(string levelName)
        {
            foreach(WorldDefinition worldDefinition in this.CurrentScenario.WorldOrder)
            {
                int bonusLevelNr = 0;
                foreach(LevelDefinitionData levelDefData in worldDefinition.Levels)
                {
                    // Reset for each main level, so the result is the 1-based position in the
                    // parent's bonus list; a main level's name gives -1.
                    bonusLevelNr = 0;
                    if (levelDefData.BonusLevels != null)
                    {
                        foreach (BonusDefinitionData bonusDef in levelDefData.BonusLevels)
                        {
                            bonusLevelNr++;
                            if (bonusDef.Name == levelName) return bonusLevelNr;
                        }
                    }
                }
            }

            return -1;
        }

        public void CheckForDuplicateLevels()
        {
            List<string> levels = new List<string>();
            // Only world 1 is checked, and main and bonus names share one list, so a bonus level
            // named like a main level is also reported. Duplicates are only logged; loading
            // continues.
            foreach (LevelDefinitionData levelData in this.GetLevelsFromWorld(1))
            {
                if (levels.Contains(levelData.Name))
                {
                    Debug.LogWarning($"duplicate level: {levelData.Name}");
                }
                else
                {
                    levels.Add(levelData.Name);
                }
                
                if (levelData.BonusLevels != null)
                {
                    foreach (BonusDefinitionData bonusLevelData in levelData.BonusLevels)
                    {
                        if (levels.Contains(bonusLevelData.Name))
                        {
                            Debug.LogWarning($"duplicate level: {bonusLevelData.Name}");
                        }
                        else
                        {
                            levels.Add(bonusLevelData.Name);
                        }
                    }
                }
            }
        }

        private bool IsScenarioChanged()
        {
            // Built with the same weights and names as ChooseRandomScenario, so that both judge a
            // scenario by the same weight.
            ProportionValue<string>[] proportionValues = new ProportionValue<string>[]
            {
                ProportionValue.Create<string>(this._chanceToGetScenarioAInPercentage, "scenarioA"),

                ProportionValue.Create<string>(this._chanceToGetScenarioBInPercentage, "scenarioB"),

                ProportionValue.Create<string>(this._chanceToGetScenarioCInPercentage, "scenarioC"),

                ProportionValue.Create<string>(this._chanceToGetScenarioDInPercentage, "scenarioD"),

                ProportionValue.Create<string>(this._chanceToGetScenarioEInPercentage, "scenarioE"),

                ProportionValue.Create<string>(this._chanceToGetScenarioFInPercentage, "scenarioF"),

                ProportionValue.Create<string>(this._chanceToGetScenarioGInPercentage, "scenarioG"),

                ProportionValue.Create<string>(this._chanceToGetScenarioHInPercentage, "scenarioH"),

                ProportionValue.Create<string>(this._chanceToGetScenarioIInPercentage, "scenarioI"),
            };

            foreach (var proportionValue in proportionValues)
            {
                // Weights are compared with exact equality to 0, so a tiny positive weight keeps a
                // stored scenario. A stored name outside this list never matches and gives false.
                if (proportionValue.Value == UserDataManager.CurrentScenario && proportionValue.Proportion == 0d)
                {
                    return true;
                }
            }

            return false;
        }
        
        private string ChooseRandomScenario()
        {
            // The draw itself is left to ProportionValue.ChooseByRandom with the nine weight and
            // name pairs.
            return ProportionValue.ChooseByRandom<string>(new ProportionValue<string>[]
            {
                ProportionValue.Create<string>(this._chanceToGetScenarioAInPercentage, "scenarioA"),

                ProportionValue.Create<string>(this._chanceToGetScenarioBInPercentage, "scenarioB"),
                
                ProportionValue.Create<string>(this._chanceToGetScenarioCInPercentage, "scenarioC"),

                ProportionValue.Create<string>(this._chanceToGetScenarioDInPercentage, "scenarioD"),

                ProportionValue.Create<string>(this._chanceToGetScenarioEInPercentage, "scenarioE"),

                ProportionValue.Create<string>(this._chanceToGetScenarioFInPercentage, "scenarioF"),

                ProportionValue.Create<string>(this._chanceToGetScenarioGInPercentage, "scenarioG"),

                ProportionValue.Create<string>(this._chanceToGetScenarioHInPercentage, "scenarioH"),

                ProportionValue.Create<string>(this._chanceToGetScenarioIInPercentage, "scenarioI"),
            });
        }

        public ScenarioType GetCurrentScenario()
        {
            return this.CurrentScenario.CurrentScenarioType;
        }

        public int GetNumberOfWorlds()
        {
            return this.CurrentScenario.WorldOrder.Count;
        }

        public int GetNumberOfLevelsInWorld(int world)
        {
            // An index of 0 or past the end throws from the list indexer; the same holds for every
            // world and level lookup below.
            return this.CurrentScenario.WorldOrder[world - 1].Levels.Count;
        }
        
        public List<LevelDefinitionData> GetLevelsFromWorld(int world)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Levels;
        }

        public string GetLevelIdentifier(int world, int level)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1].Name;
        }

        public LevelDefinitionData GetLevelDefinitionData(int world, int level)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1];
        }

        public BonusDefinitionData GetBonusDefinitionData(int world, int level, int bonusLevel)
        {
            // A bonusLevel of 0 or less means no bonus level and returns null instead of indexing.
            if (bonusLevel > 0)
            {
                return this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1].BonusLevels[bonusLevel - 1];
            }

            return null;
        }

        public UnlocksMechanic GetUnlockMechanic(int world, int level)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1].Mechanic;
        }

        public bool IsLevelInNewRegion(int world, int level)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1].IsNewRegion;
        }

        public RewardData GetRegionReward(int world, int level)
        {
            LevelDefinitionData levelData = this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1];
            // The HasRegionReward flag decides the result; a RegionReward filled in the data is
            // ignored while the flag is false.
            if (levelData.HasRegionReward)
            {
                return levelData.RegionReward;
            }

            return null;
        }
        
        public RewardData GetRewardData(int world, int level, int bonusLevel)
        {
            // Chooses between the bonus entry and its main level by bonusLevel, with the same rule
            // as GetBonusDefinitionData; in both branches HasReward gates the result.
            if (bonusLevel > 0)
            {
                BonusDefinitionData data = this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1].BonusLevels[bonusLevel - 1];
                if (data.HasReward)
                {
                    return data.Reward;
                }

                return null;
            }
            else
            {
                LevelDefinitionData data = this.CurrentScenario.WorldOrder[world - 1].Levels[level - 1];
                if (data.HasReward)
                {
                    return data.Reward;
                }

                return null;
            }
        }
        
        public string GetWorldName(int world)
        {
            return this.CurrentScenario.WorldOrder[world - 1].Name;
        }

        public bool IsLastLevelOfWorld(int world, int level)
        {
            // Compares the 1-based level with the world's level count, so level 5 of a 5-level
            // world is last.
            return level == this.GetLevelsFromWorld(world).Count;
        }

        public bool IsLastWorld(int world)
        {
            // The same 1-based comparison against the number of worlds.
            return world == this.CurrentScenario.WorldOrder.Count;
        }

        public WorldLevelInformation GetNextWorldLevelInformation(int world, int level)
        {
            WorldLevelInformation worldLevelInfo = new WorldLevelInformation();
            worldLevelInfo.World = world;
            worldLevelInfo.Level = level;

            // Within a world the level only advances. Example with three worlds: world 1 level 5
            // of 5 moves to world 2 level 1, and the last level of world 3 gives world 0 level 0.
            if (!this.IsLastLevelOfWorld(worldLevelInfo.World, worldLevelInfo.Level))
            {
                worldLevelInfo.Level++;
            }
            else if (!IsLastWorld(worldLevelInfo.World))
            {
                worldLevelInfo.World++;
                worldLevelInfo.Level = 1;
            }
            else
            {
                // World 0 and level 0 are no valid 1-based position, so callers can tell from them
                // that no later level exists.
                worldLevelInfo.World = 0;
                worldLevelInfo.Level = 0;
            }

            return worldLevelInfo;
        }

        /// <summary>
        /// Plain serializable data with public fields, filled from the scenario JSON; the same
        /// shape serves level rewards, bonus rewards and region rewards.
        /// </summary>
        [Serializable]
        public class RewardData
        {
            public int NumberCoins;
            public int NumberBatteries;

            public float CommonSkinChance;
            public float RareSkinChance;
            public float LegendarySkinChange;
            public bool CanGetBonusSkin;
        }

        [Serializable]
        public class BonusDefinitionData
        {
            public string Name;
            public FileLocationType Location;
            public bool HasReward;
            public RewardData Reward;
            public string YoutubeId;
            public string TermInfo;
        }

        [Serializable]
        public class LevelDefinitionData
        {
            public string Name;
            public FileLocationType Location;
            public UnlocksMechanic Mechanic;
            public bool HasReward;
            public bool HasRegionReward;
            public bool IsNewRegion;
            public RewardData Reward;
            public RewardData RegionReward;
            public string YoutubeId;
            public float StarsNeedPercentage;
            public string TermInfo;
            /// <summary>
            /// Starts as an empty list, although the lookups above still test it for null before
            /// walking it.
            /// </summary>
            public List<BonusDefinitionData> BonusLevels = new List<BonusDefinitionData>();
        }

        [Serializable]
        public class WorldDefinition
        {
            public string Name;
            public List<LevelDefinitionData> Levels = new List<LevelDefinitionData>();
        }

        [Serializable]
        public class Scenario
        {
            public ScenarioType CurrentScenarioType;
            public int CurrentVersion = 1;
            [SerializeField] public List<WorldDefinition> WorldOrder = new List<WorldDefinition>();
        }
        
        [Serializable]
        public enum FileLocationType
        {
            None = 0,
            Apk = 1,
            External = 2,
        }

        [Serializable]
        public enum ScenarioType
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            E = 4,
            F = 5,
        }

        [Serializable]
        public enum UnlocksMechanic
        {
            None = 0,
            Door = 1,
            Key = 2,
            Switch = 3,
            Button = 4,
            ButtonTimed = 5,
            Drain = 6,
            Bridge = 7,
            Battery = 8,
            Spike = 9,
            Ice = 10,
            Stop = 11,
            MoveBox = 12,
            PressurePlate = 13,
            ExplodingBox = 14,
            Enemy = 15,
            Turret = 16,
            Number = 17,
            Portal = 18,
            Rotator = 19,
            Direction = 20,
            Break = 21,
            Pacman = 22,
            Ice2 = 23,
            MultipleExit = 24,
        }
    }
}
