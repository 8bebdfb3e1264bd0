/*
 * Builds the popup shown before a level starts. SetCorrectValues stores the level, bonus and
 * region numbers, hides all three layouts, then activates either the bonus layout or the normal
 * new-mechanic layout. It fills in the title, the player skin, the skip and solution buttons, and
 * an info panel that shows either a newly unlocked mechanic or a localized quote. Button handlers
 * check MenuManager.UserCanInteract, then start the level once an interstitial closes, open the
 * coin-or-reward or skip popup, or go back. The stored numbers are read by the layout, solution
 * and play steps, so SetCorrectValues must run before those buttons are used.
 */
using General.Util;
using I2.Loc;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class StartLevelPopup : MonoBehaviour
    {
        /// <summary>
        /// Three alternative layouts; after SetCorrectLayout only one of them is active and scaled
        /// up.
        /// </summary>
        [SerializeField] GameObject _normalLevelPlaceHolder;
        [SerializeField] GameObject _normalLevelNewMechanicPlaceHolder;
        [SerializeField] GameObject _bonusLevelPlaceHolder;
        /// <summary>
        /// Inspector rows pairing each mechanic with its icon; Awake copies them into
        /// _mechanicConfigs.
        /// </summary>
        [SerializeField] MechanicConfig[] _mechanics;
        [SerializeField] TextMeshProUGUI _textMechanic;
        [SerializeField] Image _iconMechanic;
        /// <summary>
        /// Only element 0 is read; its local Y is where the progress panel slides to.
        /// </summary>
        [SerializeField] RectTransform[] _progressionBar;
        [SerializeField] GameObject _newMechanicBox;
        [SerializeField] GameObject _textInfoBoxPanel;
        [SerializeField] GameObject _textInfoBoxPanelBonus;
        [SerializeField] GameObject _infoTextIncTitleBox;
        [SerializeField] TextMeshProUGUI _textInfoBox;
        [SerializeField] TextMeshProUGUI _titleInfoBox;
        [SerializeField] TextMeshProUGUI _textInfoBoxBonus;
        [SerializeField] TextMeshProUGUI _titleInfoBoxBonus;

        /// <summary>
        /// Built once in Awake and read in SetCorrectMechanicInfo; a mechanic with no row here
        /// makes that lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<WorldLevelDefinitionManager.UnlocksMechanic, Sprite> _mechanicConfigs;
        private int _currentLevelNr = 0;
        /// <summary>
        /// -1 marks a normal level; positive values are 1-based bonus numbers, because BonusLevels
        /// is indexed with _currentBonusNr - 1.
        /// </summary>
        private int _currentBonusNr = 0;
        private int _currentRegionNr = 0;

        /// <summary>
        /// With zero duration, the DOScale calls bring the layouts to full size without a visible
        /// animation.
        /// </summary>
        private const float TIME_TWEEN_ANIMATION = 0f;

        /// <summary>
        /// Display labels for unlocked mechanics, chosen by the switch in SetCorrectMechanicInfo
        /// and written to _textMechanic.
        /// </summary>
        private const string NAME_ICON_KEY = "KEY";
        private const string NAME_ICON_DOOR = "DOOR";
        private const string NAME_ICON_SWITCH = "SWITCH";
        private const string NAME_ICON_BUTTON = "BUTTON";
        private const string NAME_ICON_BUTTONTIMED = "TIMED BUTTON";
        private const string NAME_ICON_DRAIN = "DRAIN FLOOR";
        private const string NAME_ICON_BRIDGE = "BRIDGE";
        private const string NAME_ICON_BATTERY = "BATTERY";
        private const string NAME_ICON_SPIKE = "SPIKES";
        private const string NAME_ICON_ICE = "ICE";
        private const string NAME_ICON_STOP = "STOP";
        private const string NAME_ICON_MOVEBOX = "MOVE BOX";
        private const string NAME_ICON_PRESSUREPLATE = "PRESSURE PLATE";
        private const string NAME_ICON_EXPLOSINGBOX = "EXPLODING BOX";
        private const string NAME_ICON_ENEMY = "ENEMY";
        private const string NAME_ICON_TURRET = "CANNON";
        private const string NAME_ICON_NUMBER = "NUMBER FLOOR";
        private const string NAME_ICON_PORTAL = "PORTAL";
        private const string NAME_ICON_ROTATOR = "ROTATOR";
        private const string NAME_ICON_DIRECTION = "DIRECTION";
        private const string NAME_ICON_BREAK = "BREAKABLE FLOOR";
        private const string NAME_ICON_PACMAN = "MULTI-DOOR";
        private const string NAME_ICON_ICE2 = "ICE MARKII";
        private const string NAME_ICON_EXIT2 = "MULTI-EXIT";


        /// <summary>
        /// One serialized inspector row; the array of these is turned into a lookup keyed by
        /// mechanicType.
        /// </summary>
        [System.Serializable] public struct MechanicConfig
        {
            public WorldLevelDefinitionManager.UnlocksMechanic mechanicType;
            public Sprite mechanicIcon;
        }

        private float _startYPosNormal = 0f;
        private float _startYPosNewMech = 0f;
        private float _startYPosBonus = 0f;

        /// <summary>
        /// The dictionary must exist before any layout can ask for a mechanic icon, so it is built
        /// first.
        /// </summary>
        void Awake()
        {
            FormatMechanicsConfigDictionary();
            
            // Zero scale hides the layouts until a SetLayout method scales the chosen one back to
            // 1.
            _normalLevelPlaceHolder.transform.localScale = Vector3.zero;
            _normalLevelNewMechanicPlaceHolder.transform.localScale = Vector3.zero;
            _bonusLevelPlaceHolder.transform.localScale = Vector3.zero;

        }

        void OnEnable()
        {
        }


        /// <summary>
        /// Handle the info
        /// </summary>
        /// <param name="levelNr">Level nr</param>
        /// <param name="BonusNr">An bonus nr or -1</param>
        public void SetCorrectValues(int levelNr, int BonusNr, int region)
        {
            // Clears any layout left from an earlier call so two layouts never show at once.
            ResetLayoutToDefault();

            _currentLevelNr = levelNr;
            _currentBonusNr = BonusNr;
            _currentRegionNr = region;
            // The layout step reads the three fields, so they must be assigned before this call.
            SetCorrectLayout();

        }

        public void BtnShowSolution()
        {
            // Ignores taps while the menu is not accepting input, for example during popup
            // transitions.
            if(!Manager<MenuManager>.Instance.UserCanInteract) return;
            ShowSolution();
        }

        public void BtnPlayLevel()
        {
            if(!Manager<MenuManager>.Instance.UserCanInteract) return;
            // The level only starts when the ad-closed event fires; PlayNextLevel removes its
            // subscription as it runs so later ad closes do not start it again.
            AdvertisingManager.OnVideoOrInterstitialClosed += PlayNextLevel;
            Manager<AdvertisingManager>.Instance.ShowInterstitial();
        }
        void PlayNextLevel()
        {
            AdvertisingManager.OnVideoOrInterstitialClosed -= PlayNextLevel;
            // Only a positive bonus number selects Bonus mode; -1 plays the level in Normal mode.
            if (_currentBonusNr > 0)
            {
                //Play bonus level
                PlayLevel(ActiveLevel.LevelPlayMode.Bonus);
            } else
            {
                //Play normal level
                PlayLevel(ActiveLevel.LevelPlayMode.Normal);
            }

        }

        public void BtnSkipLevel()
        {
            if(!Manager<MenuManager>.Instance.UserCanInteract) return;
            SkipLevel();
        }

        /// <summary>
        /// Unlike the other button handlers, closing does not check UserCanInteract.
        /// </summary>
        public void BtnClosePopup()
        {
            ClosePopup();
        }

        void SetCorrectSkinPlayer(GameObject popUpToSet)
        {
            // Each layout is expected to contain a StartLevelZaltevik child; without one this line
            // throws.
            StartLevelZaltevik zaltevikInMenu = popUpToSet.GetComponentInChildren<StartLevelZaltevik>();
            //Update the Skin of hte Zaltevik!
            zaltevikInMenu.SetPlayerSkin();
        }

        /// <summary>
        /// Zero scale plus inactive state for all three layouts, so SetCorrectLayout starts from a
        /// hidden state.
        /// </summary>
        void ResetLayoutToDefault()
        {
            _normalLevelPlaceHolder.transform.localScale = Vector3.zero;
            _normalLevelNewMechanicPlaceHolder.transform.localScale = Vector3.zero;
            _bonusLevelPlaceHolder.transform.localScale = Vector3.zero;

            _normalLevelPlaceHolder.SetActive(false);
            _normalLevelNewMechanicPlaceHolder.SetActive(false);
            _bonusLevelPlaceHolder.SetActive(false);
        }

        public void SetCorrectLayout()
        {
            // -1 means a normal level; any other value picks the bonus layout, e.g.
            // SetCorrectValues(12, 2, 1) shows "BONUS LEVEL 12-2". Every normal level uses the
            // new-mechanic layout, which itself decides between mechanic info and a quote.
            if (_currentBonusNr != -1)
            {
                //Is Bonus Level!
                SetLayoutBonusLevel();
            }
            else
            {
                //Check if it's a level with a new mechanic
                SetLayoutNormalNewMechanicLevel();
            }
        }

        /// <summary>
        /// Calculate the percentage but show an minimal value
        /// </summary>
        int GetProgressionPercentage()
        {
            // The region starts at its entry in IndexOfLevelsOfNewRegion and ends at the next
            // region's start, or at the level count of world 1 for the last region.
            int startLevelOfRegion = Manager<WorldLevelDefinitionManager>.Instance.IndexOfLevelsOfNewRegion[_currentRegionNr];
            int endLevelOfRegion;
            if(_currentRegionNr+1 < Manager<WorldLevelDefinitionManager>.Instance.IndexOfLevelsOfNewRegion.Count)
            {
                endLevelOfRegion = Manager<WorldLevelDefinitionManager>.Instance.IndexOfLevelsOfNewRegion[_currentRegionNr+1];
            } else
            {
                endLevelOfRegion = Manager<WorldLevelDefinitionManager>.Instance.GetLevelsFromWorld(1).Count;
            }

            // If the region ends before the highest unlocked level minus one, the player is past
            // it and it counts as fully complete.
            if (endLevelOfRegion < UserDataManager.MaximumUnlockedLevel - 1)
            {
                return 100;
            }

            float completeLevelLength = (float)endLevelOfRegion - (float)startLevelOfRegion;
            float completeOffset = (float)endLevelOfRegion - ((float)UserDataManager.MaximumUnlockedLevel - 1f);

            // The expression reduces to ceil(100 * (MaximumUnlockedLevel - 1 - start) / (end -
            // start)); e.g. start 10, end 30, max 16 gives offset 15, then 100/20 * 5 = 25%.
            // CeilToInt rounds partial percents up.
            return Mathf.CeilToInt(100/ completeLevelLength * ((float)endLevelOfRegion - completeOffset - (float)startLevelOfRegion));
        }

        /// <summary>
        /// If we are loading a level we have to know if we need to show the mechanic info or show the quote
        /// </summary>
        /// <param name="isBonus">Is Bonus Level?</param>
        void SetInformationPanel(bool isBonus)
        {
            // Everything is hidden first, so only the branch below decides what becomes visible.
            _newMechanicBox.SetActive(false);
            _infoTextIncTitleBox.SetActive(false);
            _textInfoBoxPanel.SetActive(false);
            _textInfoBoxPanelBonus.SetActive(false);

            // 445 is the panel height with no info box; it grows to 619 once a mechanic or quote
            // is shown.
            if (isBonus)
            {
                _bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 445);
            } else
            {
                _normalLevelNewMechanicPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 445);
            }

            // The check uses the parent level number even for bonus levels, so a bonus shows the
            // mechanic of its parent level.
            if (Manager<WorldLevelDefinitionManager>.Instance.GetUnlockMechanic(1, _currentLevelNr) != WorldLevelDefinitionManager.UnlocksMechanic.None)
            {
                //NEW MECHANIC FOR THIS LEVEL
                _textInfoBoxPanel.SetActive(true);
                _newMechanicBox.SetActive(true);
                SetCorrectMechanicInfo(Manager<WorldLevelDefinitionManager>.Instance.GetUnlockMechanic(1, _currentLevelNr));

                if (isBonus)
                {
                    _bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 619);
                }
                else
                {
                    _normalLevelNewMechanicPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 619);
                }


            } else
            {
                //IS QUOTE TERM SET?
                string termToShow;
                if (_currentBonusNr > 0)
                {
                    // Bonus numbers are 1-based, e.g. bonus 2 reads BonusLevels[1].
                    termToShow = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1, _currentLevelNr).BonusLevels[_currentBonusNr - 1].TermInfo;
                }
                else
                {
                    termToShow = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1, _currentLevelNr).TermInfo;
                }
                // An empty term leaves the info boxes hidden and the panel at 445 height.
                if (string.IsNullOrWhiteSpace(termToShow)) return;
                //Get string var
                LocalizationResult term;
                // Any term containing RANDOM in any letter case is replaced by a random general
                // quote instead of a direct lookup.
                if (termToShow.ToUpper().Contains("RANDOM"))
                {
                    //Get a random generic term from all terms
                    term = I2LocalizationExtension.GetNextRandomLocalizedQuoteGeneral();

                }
                else
                {
                    term = termToShow.GetTranslatedTermCategoryIndependent();

                }
                // A missing or blank translation also returns early, leaving the panel hidden.
                if (term == null) return;
                if (string.IsNullOrWhiteSpace(term.TranslatedTerm)) return;

                //Header term?
                string headerTerm = "";
                // The header follows the category of the configured term; otherwise it depends on
                // whether the resolved quote's key contains PLAYALL.
                if(termToShow != null && termToShow.GetCategoryOfTerm() == "QUOTESLEVELSPECIFIC") {
                    headerTerm = "txtQuoteHeaderLevelSpecificNextLevel".GetTranslatedTerm();
                } 
                //No level specific term
                else {

                    //Play all levels quote?
                    if (term.Term.ToUpper().Contains("PLAYALL"))
                    {
                        headerTerm = "txtQuotePlayAll".GetTranslatedTerm();
                    }
                    else
                    {
                        headerTerm = "txtQuoteHeaderGeneral".GetTranslatedTerm();
                    }

                }

                //Show it
                 _textInfoBox.text = _textInfoBoxBonus.text = term.TranslatedTerm;
                // Normal and bonus boxes get the same title, just as they got the same body text,
                // so whichever layout is active shows it.
                _titleInfoBox.text = _titleInfoBoxBonus.text = headerTerm;

                if (isBonus)
                {
                    _bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 619);
                }
                else
                {
                    _normalLevelNewMechanicPlaceHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(_bonusLevelPlaceHolder.GetComponent<RectTransform>().sizeDelta.x, 619);
                }

                // All three boxes are enabled whatever isBonus is, since each layout contains only
                // its own boxes.
                _textInfoBoxPanel.SetActive(true);
                _infoTextIncTitleBox.SetActive(true);
                _textInfoBoxPanelBonus.SetActive(true);



            }
        }

        /// <summary>
        /// Activates the bonus layout, sets the player skin and the title, then the info panel in
        /// bonus mode.
        /// </summary>
        void SetLayoutBonusLevel()
        {
            _bonusLevelPlaceHolder.SetActive(true);
            _bonusLevelPlaceHolder.transform.DOScale(1, TIME_TWEEN_ANIMATION);
            SetCorrectSkinPlayer(_bonusLevelPlaceHolder);
            TextMeshProUGUI levelText = General.Util.Utility.GetChildWithName("txtTitle", _bonusLevelPlaceHolder).GetComponent<TextMeshProUGUI>();
            // E.g. level 12 with bonus 2 gives "BONUS LEVEL 12-2".
            levelText.text = "BONUS LEVEL " + _currentLevelNr.ToString() + "-" + _currentBonusNr.ToString();

            SetInformationPanel(true);
    }

        void SetLayoutNormalLevel()
        {
            _normalLevelPlaceHolder.SetActive(true);

            // The progress panel is the layout's first child; its height is the distance it slides
            // in from.
            GameObject progressPanel = _normalLevelPlaceHolder.transform.GetChild(0).gameObject;
            float offsetYPixels = progressPanel.GetComponent<RectTransform>().rect.height;

            //Reset string and fix string
            progressPanel.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
            // The label is read right after Localize is enabled with the term, so this relies on
            // Localize filling the label at once; disabling it afterwards stops it replacing the
            // composed text.
            progressPanel.transform.GetChild(0).GetComponent<Localize>().enabled = true;
            progressPanel.transform.GetChild(0).GetComponent<Localize>().Term = "textPercentageCompleted";
            string termString = progressPanel.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;
            progressPanel.transform.GetChild(0).GetComponent<Localize>().enabled = false;

            // E.g. 25 and the translated term give "25% " followed by that term.
            progressPanel.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = GetProgressionPercentage()+"% "+termString;
            //Update position
            progressPanel.transform.localPosition = new Vector3(progressPanel.transform.localPosition.x, _progressionBar[0].transform.localPosition.y + offsetYPixels, 0);
            // The panel starts one panel height above bar 0 and slides down to it over 0.4 s, with
            // an OutBack overshoot of 1.2.
            progressPanel.transform.DOLocalMoveY(_progressionBar[0].transform.localPosition.y, 0.4f).SetEase(Ease.OutBack, 1.2f);

            _normalLevelPlaceHolder.transform.DOScale(1, TIME_TWEEN_ANIMATION);
            SetCorrectSkinPlayer(_normalLevelPlaceHolder);
            //Set Level Nr
            TextMeshProUGUI levelText = General.Util.Utility.GetChildWithName("txtTitle", _normalLevelPlaceHolder).GetComponent<TextMeshProUGUI>();
            levelText.text = "LEVEL " + _currentLevelNr.ToString();

            //Fix hint button>
            
            //Get the solution button
            GameObject solutionButton = General.Util.Utility.GetChildWithName("btnWatchSolution", General.Util.Utility.GetChildWithName("holderSkipSolution", General.Util.Utility.GetChildWithName("pnlButtonHolder", _normalLevelPlaceHolder)));
            // Both buttons are found by name along the path pnlButtonHolder, holderSkipSolution,
            // button name.
            GameObject skipButton = General.Util.Utility.GetChildWithName("btnSkip", General.Util.Utility.GetChildWithName("holderSkipSolution", General.Util.Utility.GetChildWithName("pnlButtonHolder", _normalLevelPlaceHolder)));
            // Skipping is offered only on the highest unlocked level; replaying an earlier level
            // hides it.
            if (_currentLevelNr == UserDataManager.MaximumUnlockedLevel)
            {
                 skipButton.SetActive(true);
                 // MinSize is used while the skip button shows; PreferredSize is used when only
                 // the solution button remains.
                 skipButton.transform.parent.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
                // The skip cost comes from the economy constant, not from level data.
                General.Util.Utility.GetChildWithName("txtCostSkip", General.Util.Utility.GetChildWithName("iconCoin", skipButton)).GetComponent<TextMeshProUGUI>().text = EconomyManager.COST_SKIP_ROCOIN.ToString();
                //Run the force update again
                Canvas.ForceUpdateCanvases();
                // After the forced canvas update, the solution button's recomputed width is copied
                // into its first child while that child keeps its own height.
                solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(solutionButton.GetComponent<RectTransform>().sizeDelta.x, solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);

            } else
            {
                //Hide Skip
                skipButton.SetActive(false);
                skipButton.transform.parent.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                //Run the force update again
                Canvas.ForceUpdateCanvases();
                solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(solutionButton.GetComponent<RectTransform>().sizeDelta.x, solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
            }

        }

        /// <summary>
        /// Used for every normal level; the info panel later decides between mechanic info and a
        /// quote.
        /// </summary>
        void SetLayoutNormalNewMechanicLevel()
        {
            _normalLevelNewMechanicPlaceHolder.SetActive(true);
            _normalLevelNewMechanicPlaceHolder.transform.DOScale(1, TIME_TWEEN_ANIMATION);
            SetCorrectSkinPlayer(_normalLevelNewMechanicPlaceHolder);

            //Set Level Nr
            TextMeshProUGUI levelText = General.Util.Utility.GetChildWithName("txtTitle", _normalLevelNewMechanicPlaceHolder).GetComponent<TextMeshProUGUI>();
            levelText.text = "LEVEL " + _currentLevelNr.ToString();

            //Fix hint button>
            //Get the solution button
            GameObject solutionButton = General.Util.Utility.GetChildWithName("btnWatchSolution", General.Util.Utility.GetChildWithName("holderSkipSolution", General.Util.Utility.GetChildWithName("pnlButtonHolder", _normalLevelNewMechanicPlaceHolder)));
            GameObject skipButton = General.Util.Utility.GetChildWithName("btnSkip", General.Util.Utility.GetChildWithName("holderSkipSolution", General.Util.Utility.GetChildWithName("pnlButtonHolder", _normalLevelNewMechanicPlaceHolder)));
            // Same skip rule as the normal layout: the skip button only shows on the highest
            // unlocked level.
            if (_currentLevelNr == UserDataManager.MaximumUnlockedLevel)
            {
                skipButton.SetActive(true);
                skipButton.transform.parent.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
                General.Util.Utility.GetChildWithName("txtCostSkip", General.Util.Utility.GetChildWithName("iconCoin", skipButton)).GetComponent<TextMeshProUGUI>().text = EconomyManager.COST_SKIP_ROCOIN.ToString();

            } else
            {
                //Hide Skip
                skipButton.SetActive(false);
                skipButton.transform.parent.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                //Run the force update again
                Canvas.ForceUpdateCanvases();
                // The canvas update lets the ContentSizeFitter resize the holder before the
                // solution button's width is copied into its first child.
                solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(solutionButton.GetComponent<RectTransform>().sizeDelta.x, solutionButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
            }

            //Set the correct mechanic infor
            SetInformationPanel(false);
        }

        void SetCorrectMechanicInfo(WorldLevelDefinitionManager.UnlocksMechanic type)
        {
            //unlocksMechanic
            _newMechanicBox.SetActive(true);
            // The quote box is hidden so that mechanic info and a quote never show together.
            _infoTextIncTitleBox.SetActive(false);

            //unlocksMechanic
            string stringToSet = "";
            // None and any unlisted mechanic log a warning and leave the label empty.
            switch (type)
            {

                case WorldLevelDefinitionManager.UnlocksMechanic.None: Debug.LogWarning("Switch of unlock mechanic, shouldn't be able to come here. There isn't a mechanic set to unlock"); break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Door: stringToSet = NAME_ICON_DOOR; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Key: stringToSet = NAME_ICON_KEY; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Switch: stringToSet = NAME_ICON_SWITCH; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Button: stringToSet = NAME_ICON_BUTTON; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.ButtonTimed: stringToSet = NAME_ICON_BUTTONTIMED; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Drain: stringToSet = NAME_ICON_DRAIN; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Bridge: stringToSet = NAME_ICON_BRIDGE; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Battery: stringToSet = NAME_ICON_BATTERY; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Spike: stringToSet = NAME_ICON_SPIKE; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Ice: stringToSet = NAME_ICON_ICE; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Stop: stringToSet = NAME_ICON_STOP; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.MoveBox: stringToSet = NAME_ICON_MOVEBOX; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.PressurePlate: stringToSet = NAME_ICON_PRESSUREPLATE; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.ExplodingBox: stringToSet = NAME_ICON_EXPLOSINGBOX; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Enemy: stringToSet = NAME_ICON_ENEMY; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Turret: stringToSet = NAME_ICON_TURRET; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Number: stringToSet = NAME_ICON_NUMBER; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Portal: stringToSet = NAME_ICON_PORTAL; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Rotator: stringToSet = NAME_ICON_ROTATOR; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Direction: stringToSet = NAME_ICON_DIRECTION; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Break: stringToSet = NAME_ICON_BREAK; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Pacman: stringToSet = NAME_ICON_PACMAN; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Ice2: stringToSet = NAME_ICON_ICE2; break;
                case WorldLevelDefinitionManager.UnlocksMechanic.MultipleExit: stringToSet = NAME_ICON_EXIT2; break;

                default:
                    Debug.LogWarning("THE MECHANIC ISN'T IMPLEMENTED FOR SPAWNING");
                    break;
            }
            _textMechanic.text = stringToSet;
            // Throws KeyNotFoundException when _mechanics has no row for this type.
            _iconMechanic.sprite = _mechanicConfigs[type];
            // Resizes the image to the pixel size of the chosen sprite.
            _iconMechanic.SetNativeSize();
        }

        void ShowSolution()
        {
            //Check if hint is already used before!
            if (Manager<HintManager>.Instance.IsHintAlreadyUsed(_currentLevelNr, _currentBonusNr))
            {
                //If so, we can directly show the hint to the user.
                PlayLevel(ActiveLevel.LevelPlayMode.Hint);
            }
            else
            {
                //Show popup
                Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.CoinOrReward, true);
                // ShowPopUp runs first so that GetCurrentPopUp returns the popup just opened.
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(_currentLevelNr, _currentBonusNr, _currentRegionNr);

            }
        }

        void SkipLevel()
        {
            //Show popup
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.SkipLevel, true);
            // The skip popup also carries a CoinOrRewardPopup component and is given 0, -1, 0
            // rather than the current level numbers.
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(0,-1,0);

        }

        void PlayLevel(ActiveLevel.LevelPlayMode levelMode)
        {
            // LevelManager gets the level and bonus numbers before StartLevel runs.
            Manager<LevelManager>.Instance.StartedLevelNr = _currentLevelNr;
            Manager<LevelManager>.Instance.StartedBonusLevelNr = _currentBonusNr;

            //Close all popups in sequence since waiting for animations
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();

            //Check if the level is a bonus level
            if (_currentBonusNr == -1)
            {
                // The second argument is true for levels below the highest unlocked one, e.g.
                // level 5 with max 8 gives true; the last argument marks a non-bonus level.
                Manager<LevelManager>.Instance.StartLevel(levelMode, _currentLevelNr < UserDataManager.MaximumUnlockedLevel, Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1, _currentLevelNr).Name, false);
            }
            else
            {
                // For bonus levels, the completion flag comes from the stored bonus result under
                // this key.
                string bonusInfoLevelKey = Manager<LevelManager>.Instance.GetLevelKey(_currentLevelNr, _currentBonusNr, true);
                Manager<LevelManager>.Instance.StartLevel(levelMode, Manager<LevelManager>.Instance.GetCompletedBonusLevel(bonusInfoLevelKey), Manager<WorldLevelDefinitionManager>.Instance.GetBonusDefinitionData(1, _currentLevelNr, _currentBonusNr).Name, true);
            }
        }

        void FormatMechanicsConfigDictionary()
        {
            _mechanicConfigs = new Dictionary<WorldLevelDefinitionManager.UnlocksMechanic, Sprite>();

            for (int i = 0; i < _mechanics.Length; i++)
            {
                MechanicConfig mech = _mechanics[i];
                // Dictionary.Add throws ArgumentException if two rows share a mechanicType.
                _mechanicConfigs.Add(mech.mechanicType, mech.mechanicIcon);
            }


        }

        void ClosePopup()
        {
            // Closing goes back one step in the menu's screen flow instead of hiding this object.
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        void AnimateToShow()
        {

        }

        //FOR DEBUGGING PURPOSES ONLY
        public void AutoPlay3Stars()
        {
            // Each debug entry calls PlayLevel directly, skipping the UserCanInteract check and
            // the interstitial.
            PlayLevel(ActiveLevel.LevelPlayMode.AutoPlay3Stars);

        }
        /// <summary>
        /// Same path as AutoPlay3Stars, with the two-star auto-play mode.
        /// </summary>
        public void AutoPlay2Stars()
        {
            PlayLevel(ActiveLevel.LevelPlayMode.AutoPlay2Stars);
        }
        /// <summary>
        /// Same path as AutoPlay3Stars, with the one-star auto-play mode.
        /// </summary>
        public void AutoPlay1Star()
        {
            PlayLevel(ActiveLevel.LevelPlayMode.AutoPlay1Star);
        }
    }
}
