// Player: the Game scene's beta tools: test level and world pop-ups, test level list, debug panels, beta menu and auto-play pop-up.
using MazeGame.Managers;
using MazeGame.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        const string TestLevelButton = UiPrefabs.Ui + "TestLevelButton";

        // TestLevelPopUp takes a level name and plays it; TestWorldPopUp takes a world name and lists its levels.
        static GameObject TestPopup(string name, Transform c, bool world)
        {
            GameObject go = Off(Stretch(name, c));
            TestPopUp p = go.AddComponent<TestPopUp>();
            GameObject panel = Rect("pnlTest", go.transform, 0, 0, 800, 600, typeof(Image));
            Text("txtTitle", panel.transform, 0, 220, world ? "Test world" : "Test level");
            GameObject field = Rect(world ? "InputWorld" : "InputLevel", panel.transform, 0, 60, 600, 100, typeof(Image), typeof(TMP_InputField));
            TMP_InputField input = field.GetComponent<TMP_InputField>();
            input.textComponent = B.Text("Text", field.transform);
            if (world)
            {
                p.worldInput = input;
                input.onEndEdit.AddListener(_ => p.SetWorldName());
                Button("BtnShowWorldLevels", panel.transform, -150, -150, p.ShowWorldLevels, "Show levels");
            }
            else
            {
                p.levelInput = input;
                input.onEndEdit.AddListener(_ => p.SetLevelName());
                Button("BtnPlay", panel.transform, -150, -150, p.Play, "Play");
            }
            Button("BtnCancel", panel.transform, 150, -150, p.Cancel, "Cancel");
            return go;
        }

        // The list of a test world's levels: one button per level file, made from the prefab below.
        static GameObject TestLevelSelection(Transform c)
        {
            Prefabs.Register(TestLevelButton, () =>
            {
                Button b = B.Button("TestLevelButton", null);
                ((RectTransform)b.transform).sizeDelta = new Vector2(150, 150);
                B.Text("txtNumber", b.transform);
                b.gameObject.AddComponent<NamedByLabel>();
                return b.gameObject;
            });
            GameObject go = Off(Stretch("TestLevelSelectionScreen", c));
            TestLevelSelectionScreen s = go.AddComponent<TestLevelSelectionScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            B.Set(s, "_txtTitle", Text("txtTitle", go.transform, 0, 700, "Test levels"));
            B.Set(s, "_contentGridTransform", Rect("pnlLevels", go.transform, 0, 0, 900, 1200).transform);
            B.Set(s, "_levelButtonPrefab", UiPrefabs.Get(TestLevelButton));
            return go;
        }

        // Names a test level button after its number once the screen has set it (tap TestLevel1, TestLevel2...).
        public class NamedByLabel : MonoBehaviour
        {
            void Start()
            {
                name = "TestLevel" + GetComponentInChildren<TMP_Text>().text;
            }
        }

        // The in-level debug panel (on the game screen), the end-of-level debug panels, and the beta menu on the map.
        static void BetaTools(MenuManager menu, LevelManager levels, GameObject levelSelection)
        {
            Transform inGame = Inspector.Get<GameObject>(menu, "_inGameScreen").transform;
            DebugGameplayPanel debug = Off(Rect("DebugGameplayPanel", inGame, 0, 420, 1000, 200)).AddComponent<DebugGameplayPanel>();
            B.Set(debug, "_battery", _hudBattery);
            debug.startEnergyOutput = Text("txtStartEnergy", debug.transform, -300, 50);
            debug.currentEnergyOutput = Text("txtCurrentEnergy", debug.transform, 0, 50);
            debug.energyEventOutput = Text("txtEnergyEvent", debug.transform, 300, 50);
            debug.numMovesOutput = Text("txtNumMoves", debug.transform, -300, -50);
            debug.currentPlayerSkillOutput = Text("txtPlayerSkill", debug.transform, 0, -50);
            debug.currentComboCounterOutput = Text("txtComboCounter", debug.transform, 300, -50);
            levels.DebugPanel = debug;

            foreach (string screen in new[] { "_levelCompletedScreen", "_levelFailedScreen" })
            {
                ScreenBase s = Inspector.Get<GameObject>(menu, screen).GetComponent<ScreenBase>();
                DebugFinishEndLevelPanel p = Off(Rect("pnlDebugFinishedLevel", s.transform, 0, -500, 900, 400)).AddComponent<DebugFinishEndLevelPanel>();
                string[] names = { "PlayerSkillText", "FinishedEnergyText", "StartEnergyText", "EventsText", "MovesUsedText", "TimeUsedText" };
                for (int i = 0; i < names.Length; i++)
                {
                    B.Set(p, names[i], Text("txt" + names[i], p.transform, -200 + 400 * (i % 2), 150 - 100 * (i / 2)));
                }
                B.Set(s, "_pnlDebugFinishedLevel", p);
            }

            GameObject index = Rect("BetaIndexMenu", levelSelection.transform, 0, 560, 600, 120, typeof(DisableObjectWhenRunningAsRelease));
            BetaManager beta = B.Go("BetaManager", levels.transform.parent).AddComponent<BetaManager>();
            B.Set(beta, "_BetaIndexMenu", index);
            Button("BtnStartRecordingMode", index.transform, 0, 0, beta.StartRecordingMode, "Auto-play");
        }

        // The auto-play set-up (on the map, which opens it): first level, bonus level and stars, then start.
        static GameObject AutoLevelTest(Transform levelSelection)
        {
            GameObject go = Off(Stretch("AutoLevelTestPopUp", levelSelection));
            PopupAutoLevelStart p = go.AddComponent<PopupAutoLevelStart>();
            B.Set(p, "automatedTesting", go.AddComponent<AutomatedTesting>());
            GameObject panel = Rect("pnlAutoLevelTest", go.transform, 0, 0, 900, 900, typeof(Image));
            Text("txtLevel", panel.transform, -300, 300, "Level");
            B.Set(p, "txtNormalLevel", Text("txtNormalLevel", panel.transform, 0, 300, "1"));
            Button("BtnDecreaseManyNormalLevel", panel.transform, -300, 180, p.DecreaseManyNormalLevel, "-10");
            Button("BtnDecreaseNormalLevel", panel.transform, -100, 180, p.DecreaseNormalLevel, "-1");
            Button("BtnIncreaseNormalLevel", panel.transform, 100, 180, p.IncreaseNormalLevel, "+1");
            Button("BtnIncreaseManyNormalLevel", panel.transform, 300, 180, p.IncreaseManyNormalLevel, "+10");
            Text("txtBonus", panel.transform, -300, 60, "Bonus");
            B.Set(p, "txtBonusLevel", Text("txtBonusLevel", panel.transform, 0, 60, "0"));
            Button("BtnDecreaseBonusLevel", panel.transform, -100, -60, p.DecreaseBonusLevel, "-1");
            Button("BtnIncreaseBonusLevel", panel.transform, 100, -60, p.IncreaseBonusLevel, "+1");
            Text("txtStarsLabel", panel.transform, -300, -180, "Stars");
            B.Set(p, "txtStars", Text("txtStars", panel.transform, 0, -180, "3"));
            Button("Btn1Star", panel.transform, -250, -300, p.Set1StarAutoPlay, "1");
            Button("Btn2Stars", panel.transform, 0, -300, p.Set2StarAutoPlay, "2");
            Button("Btn3Stars", panel.transform, 250, -300, p.Set3StarAutoPlay, "3");
            Button("BtnStartAutoPlay", panel.transform, -150, -420, p.StartAutoPlay, "Start");
            Button("BtnClose", panel.transform, 150, -420, p.ClosePopup, "Close");
            return go;
        }
    }
}
