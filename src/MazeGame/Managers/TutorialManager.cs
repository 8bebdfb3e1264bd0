/*
 * Picks and drives the first-run tutorial. On Awake, a fresh install that has no tutorial type yet
 * gets a random TwoLevels or ThreeLevels sequence. Progress is persisted as CurrentTutorialType,
 * CurrentTutorialState and CurrentTutorialIndex in UserDataManager. StartFirstTimeTutorialSequence
 * maps the current state to a tutorial level, or to the end of the tutorial.
 * GoNextFirstTimeTutorialState advances the index through the type's state array and starts the
 * next step. Analytics for the chosen scenario are sent when PerformanceManager raises
 * OnAppStarted.
 */
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;

namespace MazeGame.Managers
{
    public class TutorialManager : Manager<TutorialManager>
    {
        /// <summary>
        /// The integer values are what the sequence arrays and the persisted state store, so
        /// reordering members changes saved progress.
        /// </summary>
        public enum TutorialProgressionState
        {
            Move,
            MoveTill,
            Switch,
            Button,
            Placement,
            Energy,
            Completed,
            Route,
            SwitchZaltabex,
            Turret,
            All
        }

        public enum TutorialType
        {
            None,
            Zaltabex,
            Veltetra,
            TwoLevels,
            ThreeLevels
        }

        private const string MOVE_TUTORIAL_LEVEL = "890-5";

        // 0 = Move
        // 1 = Move till hit
        // 2 = Switch
        // 3 = Button
        // 4 = Placement
        // 5 = Energy
        // 6 = Completed
        // 7 = Route
        // 8 = SwitchZaltabex
        // 9 = Turret
        // 10 = All
        
        private int[] _tutorialVeltetra = new int[]{0, 2, 6};
        /// <summary>
        /// Each array is indexed by CurrentTutorialIndex. Every one of the four ends in 6
        /// (Completed).
        /// </summary>
        private int[] _tutorialZaltabex = new int[]{1, 7, 8, 9, 10, 6};
        private int[] _tutorialTwoLevels = new int[]{0, 8, 6};
        private int[] _tutorialThreeLevels = new int[]{0, 8, 9, 6};

        private void Awake()
        {
            SetIfUserWillSeeTheTutorial();
        }

        /// <summary>
        /// Marks the tutorial completed and clears its type, so
        /// IsFirstTimeTutorialSequenceCompleted returns true.
        /// </summary>
        public void SkipTheTutorials()
        {
            UserDataManager.CurrentTutorialState = (int) TutorialProgressionState.Completed;
            UserDataManager.CurrentTutorialType = (int) TutorialType.None;
        }
        
        /// <summary>
        /// A CurrentTutorialType of -1 means no type has been chosen yet. All three conditions must
        /// hold.
        /// </summary>
        private void SetIfUserWillSeeTheTutorial()
        {
            if (UserDataManager.NumberOfAppStarts <= 1 && 
                UserDataManager.BuildVersionAtFirstInstall >= 12 &&
                UserDataManager.CurrentTutorialType == -1)
            {
                // Range(0, 100) yields 0 to 99, and 0 to 50 is 51 values. So TwoLevels is chosen
                // 51% of the time and ThreeLevels 49%.
                if (Random.Range(0, 100) <= 50) 
                {
                    UserDataManager.CurrentTutorialType = (int) TutorialType.TwoLevels;
                    UserDataManager.CurrentTutorialState = _tutorialTwoLevels[0];  
                }
                else
                {
                    UserDataManager.CurrentTutorialType = (int) TutorialType.ThreeLevels;
                    UserDataManager.CurrentTutorialState = _tutorialThreeLevels[0];
                }

                Debug.Log("Tutorial type: " + (TutorialType)UserDataManager.CurrentTutorialType);
                Debug.Log("Tutorial state: " + (TutorialProgressionState)UserDataManager.CurrentTutorialState);
                
                // Only users given a tutorial here subscribe, so only they send the two analytics
                // events.
                PerformanceManager.OnAppStarted += OnAppStarted;
            }
        }

        /// <summary>
        /// "Activated" is "True" only when the current state is MoveTill. For a sequence just set
        /// to Move (0), it logs "False".
        /// </summary>
        private void OnAppStarted()
        {
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.TutorialActivated, "Activated",
                UserDataManager.CurrentTutorialState == (int) TutorialProgressionState.MoveTill ? "True" : "False");
            
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.TutorialScenario, "TutorialScenario",
                ((TutorialType)UserDataManager.CurrentTutorialType).ToString());
        }

        /// <summary>
        /// Counts as done when the state is Completed or the type is None, whichever the index.
        /// </summary>
        public bool IsFirstTimeTutorialSequenceCompleted()
        {  
            Debug.Log("Tutorial state: " + UserDataManager.CurrentTutorialState);
            Debug.Log("Tutorial state2: " + (TutorialProgressionState)UserDataManager.CurrentTutorialState);
            Debug.Log("Tutorial type: " + (TutorialType)UserDataManager.CurrentTutorialType);
            
            if (UserDataManager.CurrentTutorialState == (int) TutorialProgressionState.Completed ||
                UserDataManager.CurrentTutorialType == (int)TutorialType.None)
            {
                return true;
            }

            return false;
        }

        public void StartFirstTimeTutorialSequence()
        {
            Debug.Log("Tutorial: StartFirstTimeTutorialSequence");
            // Move, MoveTill, Switch, Route, SwitchZaltabex, Turret and All each start a fixed
            // tutorial level; Button, Placement and Energy do nothing.
            switch ((TutorialProgressionState) UserDataManager.CurrentTutorialState)
            {
                case TutorialProgressionState.Move:
                    // Onboarding step C is logged only the first time this state starts.
                    if (!UserDataManager.IsOnBoardingStepFinished("C"))
                    {
                        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_TutorStarted);
                        UserDataManager.OnBoardingAddStep("C");
                    }
                        
                    LevelManager.Instance.StartTutorialLevel("799-10");
                    break;
                case TutorialProgressionState.MoveTill:
                    LevelManager.Instance.StartTutorialLevel("890-11");
                    break;
                case TutorialProgressionState.Switch:
                    LevelManager.Instance.StartTutorialLevel("799-11");
                    break;
                case TutorialProgressionState.Route:
                    LevelManager.Instance.StartTutorialLevel("890-6");
                    break;
                case TutorialProgressionState.SwitchZaltabex:
                    LevelManager.Instance.StartTutorialLevel("890-7");
                    break;
                case TutorialProgressionState.Turret:
                    LevelManager.Instance.StartTutorialLevel("890-8");
                    break;
                case TutorialProgressionState.All:
                    LevelManager.Instance.StartTutorialLevel("890-10");
                    break;
                // Onboarding step D is logged only once. The active level's tutorial flag is
                // cleared before EndLevel is called as won in world 1, and then level selection is
                // shown.
                case TutorialProgressionState.Completed:
                    if (!UserDataManager.IsOnBoardingStepFinished("D"))
                    {
                        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_TutorFinished);
                        UserDataManager.OnBoardingAddStep("D");
                    }
                    
                    LevelManager.Instance.SetWorld(1);
                    LevelManager.Instance.CurrentActiveLevel.Properties.IsTutorial = false;
                    LevelManager.Instance.EndLevel(ResultLevelEnded.Won);
                    MenuManager.Instance.ShowScreen(ScreenType.LevelSelection);
                    break;

            }
        }

        /// <summary>
        /// Does nothing once the state is Completed. Example for ThreeLevels: index 0 becomes 1,
        /// giving state 8 (SwitchZaltabex) and level "890-7". Then 2 gives 9 (Turret), and 3 gives
        /// 6, which ends the tutorial.
        /// </summary>
        public void GoNextFirstTimeTutorialState()
        {
            Debug.Log("Tutorial:GoNextFirstTimeTutorialState");

            if (UserDataManager.CurrentTutorialState != (int) TutorialProgressionState.Completed)
            {
                // The pre-increment stores the new index before it is used, and analytics logs
                // that new value.
                var index =  ++UserDataManager.CurrentTutorialIndex;
                
                AnalyticsHandler.LogTutorialLevelEvent(AnalyticsHandler.TutorialLevelLogType.TutorialLevelCompleted, index);

                switch ((TutorialType) UserDataManager.CurrentTutorialType)
                {
                    case TutorialType.Zaltabex:
                        UserDataManager.CurrentTutorialState = _tutorialZaltabex[index];
                        break;
                    case TutorialType.Veltetra:
                        UserDataManager.CurrentTutorialState = _tutorialVeltetra[index];
                        break;
                    case TutorialType.TwoLevels:
                        UserDataManager.CurrentTutorialState = _tutorialTwoLevels[index];
                        break;
                    case TutorialType.ThreeLevels:
                        UserDataManager.CurrentTutorialState = _tutorialThreeLevels[index];
                        break;
                    // Type None, or any unlisted type, goes straight to Completed.
                    default:
                        UserDataManager.CurrentTutorialState = (int)TutorialProgressionState.Completed;
                        break;
                }

                StartFirstTimeTutorialSequence();
            }
        }
    }
}
