// Player: the Game scene's pop-ups (privacy policy, tutorial, start level, panic and error in full; the others with their script and blank widgets).
using System.Collections.Generic;
using I2.Loc;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        static void Popups(MenuManager menu, Transform c, LevelSelectionScreen levelSelection)
        {
            B.Set(menu, "_PrivacyPolicyPopUp", PrivacyPolicy(c));
            B.Set(menu, "_tutorialPopUp", Tutorial(c));
            B.Set(menu, "_startLevelPopUp", StartLevel(c));
            B.Set(menu, "_playerImpactPopUp", Off(Fill("PlayerImpactPopUp", c, typeof(Image))));
            B.Set(menu, "_testLevelPopUp", TestPopup("TestLevelPopUp", c, false));
            B.Set(menu, "_testWorldPopUp", TestPopup("TestWorldPopUp", c, true));
            B.Set(menu, "_settingsPopUp", Settings(c, levelSelection));
            B.Set(menu, "_optionsPopUp", Popup<OptionsPopUp>("OptionsPopUp", c));
            B.Set(menu, "_quitLevelPopUp", Popup<IngamePopUp>("QuitLevelPopUp", c));
            B.Set(menu, "_restartLevelPopUp", Popup<IngamePopUp>("RestartLevelPopUp", c));
            B.Set(menu, "_revivePopUp", Revive(c));
            B.Set(menu, "_rewardedVideo", Popup<IngamePopUp>("RewardedVideoPopUp", c));
            B.Set(menu, "_watchSolution", CoinOrReward("WatchSolutionPopUp", c, false));
            B.Set(menu, "_skipLevel", CoinOrReward("SkipLevelPopUp", c, true));
            B.Set(menu, "_panicPopUp", Panic(c));
            B.Set(menu, "_shopPopUp", ShopPopup(c));
            B.Set(menu, "_extraBonusSkinsPopUp", Popup<MessagePopUp>("ExtraBonusSkinsPopUp", c));
            B.Set(menu, "_RewardedVideoFailedPopUp", VideoFailed(c));
            B.Set(menu, "_RefillBatteryPopUp", Popup<IngamePopUp>("RefillBatteryPopUp", c));
            B.Set(menu, "_UnlockedFirstBonusLevelPopup", Popup<BonusLevelPopup>("UnlockedFirstBonusLevelPopUp", c));
            B.Set(menu, "_ErrorPopUp", Error(c));
            B.Set(menu, "_ErrorLoadingIAPPopUp", ErrorLoadingIap(c));
            B.Set(menu, "_ContactUsPopup", ContactUs(c));
            B.Set(menu, "_coinOrRewardPopUp", CoinOrReward("CoinOrRewardPopUp", c, false));
            B.Set(menu, "_startLevelBannerPopUp", Popup<StartLevelBannerPopUp>("StartLevelBannerPopUp", c));
            B.Set(menu, "_levelCompletedPopUp", LevelCompletedPopUp(c));
            B.Set(menu, "_solutionOptionsPopUp", HintPanel("SolutionOptionsPopUp", c));
            B.Set(menu, "_facebookPopUp", FacebookPopUp(c));
            B.Set(menu, "_autoLevelTestPopup", AutoLevelTest(levelSelection.transform));
            B.Set(menu, "_feedBackBannerBottom", FeedbackBanner(c));
            B.Set(menu, "_allPromoPopups", Promos(c));
        }

        // A pop-up that is not built out here: its script with blank widgets.
        static GameObject Popup<T>(string name, Transform parent) where T : Component
        {
            GameObject go = Off(Stretch(name, parent));
            Blanks(go.AddComponent<T>());
            return go;
        }

        // The settings pop-up of the top bar menu: one button per handler (the beta ones hidden in release builds).
        static GameObject Settings(Transform c, LevelSelectionScreen levelSelection)
        {
            GameObject go = Off(Stretch("SettingsPopUp", c));
            SettingsPopUp p = go.AddComponent<SettingsPopUp>();
            GameObject panel = Rect("pnlSettings", go.transform, 0, 0, 900, 1400, typeof(Image));
            B.Set(p, "PanelToMove", panel);
            B.Set(p, "_levelSelectionScreen", levelSelection);
            B.Set(p, "_muteIcon", Button("BtnToggleSound", panel.transform, -250, 500, p.BtnToggleSound).GetComponent<Image>());
            B.Set(p, "_soundMuted", Sprite("soundMuted"));
            B.Set(p, "_soundUnMuted", Sprite("soundUnMuted"));
            Button("BtnShop", panel.transform, 0, 500, p.BtnShop, "Shop");
            Button("BtnCustomizeZalteVik", panel.transform, 250, 500, p.BtnCustomizeZalteVik, "Skins");
            B.Set(p, "_rateUs", Button("BtnRateUs", panel.transform, -250, 300, p.BtnRateUs, "Rate us").gameObject);
            B.Set(p, "_facebookButton", Button("BtnFacebook", panel.transform, 0, 300, p.BtnFacebook, "Facebook"));
            Button("BtnRemoveAds", panel.transform, 250, 300, p.BtnRemoveAds, "Remove ads");
            Button("BtnSupport", panel.transform, -250, 100, p.BtnSupport, "Contact us");
            Button share = Button("BtnShareAppToFriends", panel.transform, 0, 100, p.BtnShareAppToFriends);
            share.gameObject.AddComponent<TextMeshProUGUI>();
            share.gameObject.AddComponent<Localize>();
            B.Set(p, "_shareButton", share.transform);
            B.Set(p, "_quitLevel", Button("BtnQuitLevel", panel.transform, 250, 100, p.BtnQuitLevel, "Quit level").gameObject);
            Button("BtnClose", panel.transform, 400, 650, p.BtnClose);
            GameObject beta = Rect("pnlBeta", panel.transform, 0, -300, 800, 300, typeof(DisableObjectWhenRunningAsRelease));
            Button("BtnResetProgress", beta.transform, -200, 50, p.BtnResetProgress, "Reset progress");
            Button("BtnUnlockAllLevels", beta.transform, 200, 50, p.BtnUnlockAllLevels, "Unlock all");
            Button("BtnFailCurrentLevel", beta.transform, -200, -100, p.BtnFailCurrentLevel, "Fail level");
            Button("BtnCompleteLevel", beta.transform, 200, -100, p.BtnCompleteLevel, "Complete level");
            Blanks(p);
            return go;
        }

        static GameObject PrivacyPolicy(Transform c)
        {
            GameObject go = Off(Stretch("PrivacyPolicyPopUp", c));
            PrivacyPolicyPopup p = go.AddComponent<PrivacyPolicyPopup>();
            B.Set(p, "_backgroundContent", Stretch("pnlBackground", go.transform).transform);
            B.Set(p, "_backgroundItemPrefab", UiPrefabs.Get(UiPrefabs.Ui + "BackgroundItem"));
            GameObject panel = Rect("pnlPolicy", go.transform, 0, 0, 900, 900, typeof(Image));
            Text("txtTitle", panel.transform, 0, 350, "Privacy policy");
            Text("txtMessage", panel.transform, 0, 150, "Please read and accept our privacy policy and terms of service.");
            Button("BtnPrivacyPolicy", panel.transform, -200, -100, p.BtnPrivacyPolicy, "Privacy policy");
            Button("BtnTermsOfService", panel.transform, 200, -100, p.BtnTermsOfService, "Terms of service");
            Button("BtnAcceptPolicies", panel.transform, 0, -300, p.BtnAcceptPolicies, "Accept");
            return go;
        }

        static GameObject Tutorial(Transform c)
        {
            GameObject go = Off(Stretch("TutorialPopUp", c));
            Tutorial t = go.AddComponent<Tutorial>();
            // The whole pop-up takes the pointer-down event (its EventTrigger): tap PnlTutorial.
            Button tap = B.Button("PnlTutorial", go.transform, t.EventTriggerTutorialPointerDown);
            RectTransform tapRect = (RectTransform)tap.transform;
            tapRect.anchorMin = Vector2.zero;
            tapRect.anchorMax = new Vector2(1f, 1f);
            tapRect.sizeDelta = Vector2.zero;
            B.Set(t, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject clippyAndText = Rect("pnlClippyAndText", go.transform, 0, 500, 900, 400);
            GameObject clippy = Rect("pnlClippy", clippyAndText.transform, -300, 0, 250, 250, typeof(Image));
            GameObject text = Rect("pnlText", clippyAndText.transform, 120, 0, 600, 300, typeof(Image));
            TextMeshProUGUI message = B.Text("txtMessage", text.transform);
            B.Set(t, "_txtMessage", message);
            B.Set(t, "_localize", message.gameObject.AddComponent<Localize>());
            B.Set(t, "_pnlClippyAndText", clippyAndText);
            B.Set(t, "_pnlClippyTransform", clippy);
            B.Set(t, "_pnlText", text.transform);
            B.Set(t, "_mouthSprites", new List<Sprite>(Sprites("mouth", 5)));
            B.Set(t, "_mouthImage", Image("imgMouth", clippy.transform));
            B.Set(t, "_eyeTransform", Image("imgEye", clippy.transform).transform);
            GameObject hand = Off(Stretch("pnlHand", go.transform));
            B.Set(t, "_dragHand", Rect("imgHand", hand.transform, 0, 0, 150, 150, typeof(Image), typeof(Animator)));
            B.Set(t, "_animatorHand", hand.transform.GetChild(0).GetComponent<Animator>());
            return go;
        }

        static GameObject StartLevel(Transform c)
        {
            GameObject go = Off(Stretch("StartLevelPopUp", c));
            StartLevelPopup p = go.AddComponent<StartLevelPopup>();
            GameObject normal = LevelLayout("pnlNormalLevel", go.transform, p);
            GameObject mechanic = LevelLayout("pnlNewMechanicLevel", go.transform, p);
            GameObject bonus = LevelLayout("pnlBonusLevel", go.transform, p, false);
            B.Set(p, "_normalLevelPlaceHolder", normal);
            B.Set(p, "_normalLevelNewMechanicPlaceHolder", mechanic);
            B.Set(p, "_bonusLevelPlaceHolder", bonus);
            B.Set(p, "_progressionBar", new[] { (RectTransform)Rect("imgProgressionBar", normal.transform, 0, 200, 600, 40, typeof(Image)).transform });

            GameObject info = Rect("pnlTextInfoBox", mechanic.transform, 0, -150, 800, 300, typeof(Image));
            GameObject newMechanic = Rect("pnlNewMechanic", info.transform, 0, 0, 800, 300);
            B.Set(p, "_textMechanic", Text("txtMechanic", newMechanic.transform, 100, 0));
            B.Set(p, "_iconMechanic", Rect("imgMechanic", newMechanic.transform, -250, 0, 100, 100, typeof(Image)));
            GameObject quote = Rect("pnlInfoText", info.transform, 0, 0, 800, 300);
            B.Set(p, "_titleInfoBox", Text("txtInfoTitle", quote.transform, 0, 100));
            B.Set(p, "_textInfoBox", Text("txtInfo", quote.transform, 0, 0));
            B.Set(p, "_textInfoBoxPanel", info);
            B.Set(p, "_newMechanicBox", newMechanic);
            B.Set(p, "_infoTextIncTitleBox", quote);
            GameObject infoBonus = Rect("pnlTextInfoBoxBonus", bonus.transform, 0, -150, 800, 300, typeof(Image));
            B.Set(p, "_titleInfoBoxBonus", Text("txtInfoTitle", infoBonus.transform, 0, 100));
            B.Set(p, "_textInfoBoxBonus", Text("txtInfo", infoBonus.transform, 0, 0));
            B.Set(p, "_textInfoBoxPanelBonus", infoBonus);
            B.Set(p, "_mechanics", Mechanics<StartLevelPopup.MechanicConfig>((t, i) => new StartLevelPopup.MechanicConfig { mechanicType = t, mechanicIcon = i }));
            return go;
        }

        // One of the three layouts: progress (child 0), title, the skin preview and the play, solution and skip buttons
        // (the bonus layout has no skip: the code sets it up for normal levels only).
        static GameObject LevelLayout(string name, Transform parent, StartLevelPopup p, bool withSkip = true)
        {
            GameObject go = Off(Rect(name, parent, 0, 0, 900, 1100, typeof(Image)));
            GameObject progress = Rect("pnlProgress", go.transform, 0, 260, 600, 60);
            B.Text("txtProgress", progress.transform).gameObject.AddComponent<Localize>().enabled = false;
            Text("txtTitle", go.transform, 0, 450);
            GameObject skin = Rect("Zaltevik", go.transform, 0, 100, 200, 200);
            StartLevelZaltevik z = skin.AddComponent<StartLevelZaltevik>();
            Image b = Image("imgBase", skin.transform), s = Image("imgSocket", b.transform), e = Image("imgEye", s.transform);
            B.Set(z, "_playerBaseImage", b);
            B.Set(z, "_playerSocketImage", s);
            B.Set(z, "_playerEyeImage", e);
            GameObject buttons = Rect("pnlButtonHolder", go.transform, 0, -400, 800, 250);
            Button("btnPlay", buttons.transform, 0, 60, p.BtnPlayLevel, "Play");
            GameObject holder = Rect("holderSkipSolution", buttons.transform, 0, -70, 800, 100, typeof(ContentSizeFitter));
            Button solution = Button("btnWatchSolution", holder.transform, -150, 0, p.BtnShowSolution);
            Rect("imgIcon", solution.transform, 0, 0, 60, 60, typeof(Image)).transform.SetAsFirstSibling();
            if (withSkip)
            {
                Button skip = Button("btnSkip", holder.transform, 150, 0, p.BtnSkipLevel, "Skip");
                Text("txtCostSkip", Rect("iconCoin", skip.transform, 60, 0, 40, 40, typeof(Image)).transform, 0, 0);
            }
            Button("BtnClose", go.transform, 400, 500, p.BtnClosePopup);
            return go;
        }

        // The in-level help: restart, back to the map, the solution (its cost beside it until paid) and skip (its
        // cost; only on the highest unlocked level), or cancel.
        static GameObject Panic(Transform c)
        {
            GameObject go = Off(Stretch("PanicPopUp", c));
            IngamePopUp p = go.AddComponent<IngamePopUp>();
            GameObject panel = Rect("pnlPanic", go.transform, 0, 0, 900, 900, typeof(Image));
            B.Set(p, "PanelToMove", panel);
            Text("txtTitle", panel.transform, 0, 350, "Stuck?");
            Button("BtnRestartLevel", panel.transform, -200, 150, p.BtnRestartLevel, "Restart");
            Button("BtnLevelSelection", panel.transform, 200, 150, p.BtnLevelSelectionAction, "Levels");
            Button solution = Button("BtnWatchVideoHint", panel.transform, -200, -50, p.BtnWatchVideoHint, "Solution");
            B.Set(p, "_textCoinCostSolution", Text("txtCostSolution", Rect("iconCoin", solution.transform, 60, 0, 40, 40, typeof(Image)).transform, 0, 0));
            Button skip = Button("BtnPopupSkipLevel", panel.transform, 200, -50, p.BtnPopupSkipLevel, "Skip");
            B.Set(p, "_textCoinCostSkip", Text("txtCostSkip", Rect("iconCoin", skip.transform, 60, 0, 40, 40, typeof(Image)).transform, 0, 0));
            B.Set(p, "_skipButton", skip);
            Button("BtnCancel", panel.transform, 400, 400, p.BtnCancelAction);
            return go;
        }

        // The message pop-up of errors and notices: MessagePopUp.SetMessage gives its title and message their terms; OK closes it.
        static GameObject Error(Transform c)
        {
            GameObject go = Off(Stretch("ErrorPopUp", c));
            MessagePopUp p = go.AddComponent<MessagePopUp>();
            GameObject panel = Rect("pnlMessage", go.transform, 0, 0, 900, 700, typeof(Image));
            TextMeshProUGUI title = Text("txtTitle", panel.transform, 0, 250), message = Text("txtMessage", panel.transform, 0, 50);
            B.Set(p, "_titleText", title);
            B.Set(p, "_errorText", message);
            B.Set(p, "_localizeTitle", title.gameObject.AddComponent<Localize>());
            B.Set(p, "_localizeMessage", message.gameObject.AddComponent<Localize>());
            Button("BtnClose", panel.transform, 0, -250, p.BtnClosePopUp, "OK");
            return go;
        }
    }
}
