// Player: the Game scene's UI canvas and its screens (level selection map, in-game HUD, chest reward, the others).
using System;
using MazeGame;
using MazeGame.Core;
using MazeGame.Core.Animation;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.UI.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MazeGame.Managers.WorldLevelDefinitionManager;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        static Battery _hudBattery;

        // The canvas is screen space: its world units are screen pixels, (0, 0) the bottom left corner.
        static void Canvas(MenuManager menu, LevelManager levels, LayoutManager layout, AdvertisingManager ads, CameraControl cameraControl)
        {
            GameObject canvas = B.Ui("Canvas", null, typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // Unity's Canvas, in its default screen space overlay mode, sizes and centres its own
            // RectTransform to the screen, but this stub sets both by hand. On a 1080 × 1920
            // screen that gives a size of 1080 × 1920 and a position of (540, 960).
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Transform c = canvas.transform;
            B.Set(menu, "_backgroundCanvas", Stretch("BackgroundCanvas", c));

            GameObject levelSelection = LevelSelection(c);
            B.Set(menu, "_levelSelectionScreen", levelSelection);
            B.Set(menu, "_inGameScreen", Game(c, levels, layout, cameraControl));
            B.Set(menu, "_shopScreen", ShopScreen(c));
            B.Set(menu, "_levelCompletedScreen", LevelCompleted(c));
            B.Set(menu, "_levelFailedScreen", LevelFailed(c));
            B.Set(menu, "_testLevelSelectionScreen", TestLevelSelection(c));
            B.Set(menu, "_customizePlayerScreen", CustomizeScreen(c));
            B.Set(menu, "_receiveReward", ReceiveReward(c));
            B.Set(menu, "_equipSkin", EquipSkin(c));

            InfoTopBar top = TopBar(c);
            B.Set(menu, "_topBar", top);
            Popups(menu, c, levelSelection.GetComponent<LevelSelectionScreen>());
            B.Set(menu, "_mechanicCanvas", Stretch("MechanicCanvas", c));

            GameObject anim = Stretch("UiAnimations", c);
            UiAnimations ui = anim.AddComponent<UiAnimations>();
            B.Set(ui, "_coinPrefab", UiPrefabs.Get(UiPrefabs.Ui + "FlyingCoin"));
            B.Set(ui, "_coinTarget", Field(top, "_imgCoin").transform);
            B.Set(ui, "_coinCounterText", Field(top, "_txtAmountCurrency"));
            B.Set(ui, "_amountTextPrefab", UiPrefabs.Get(UiPrefabs.Ui + "AmountText"));
            B.Set(menu, "_uiAnimations", ui);
            B.Set(UnityEngine.Host.Inspector.Get<GameObject>(menu, "_levelCompletedScreen").GetComponent<LevelCompletedScreen>(), "_uiAnimations", ui);

            GameObject banner = Off(Rect("BannerOverlay", c, 0, -Screen.height / 2f + 75, Screen.width, 150, typeof(Image)));
            B.Set(ads, "blackOverlayBanner", banner);

            BetaTools(menu, levels, levelSelection);
            foreach (ScreenBase screen in c.GetComponentsInChildren<ScreenBase>(true))
            {
                Bound(screen);
            }

            Splash(c);
        }

        static Component Field(Component c, string field) => UnityEngine.Host.Inspector.Get<Component>(c, field);

        static InfoTopBar TopBar(Transform c)
        {
            GameObject go = Stretch("TopBar", c, 0, Screen.height - 150, 0, 0);
            InfoTopBar bar = go.AddComponent<InfoTopBar>();
            GameObject title = Rect("pnlTitle", go.transform, 0, 0, 500, 100);
            GameObject coins = Rect("pnlCoins", go.transform, 300, 0, 300, 100);
            GameObject stars = Rect("pnlStars", go.transform, 0, 0, 250, 100);
            B.Set(bar, "_txtTitle", Text("txtTitle", title.transform, 0, 0));
            B.Set(bar, "_imgCoin", Rect("imgCoin", coins.transform, -100, 0, 80, 80, typeof(Image)));
            B.Set(bar, "_txtAmountCurrency", Text("txtCoins", coins.transform, 20, 0));
            Button("BtnCurrencyShop", coins.transform, 120, 0, bar.BtnCurrencyShop);
            Rect("imgStar", stars.transform, -80, 0, 80, 80, typeof(Image));
            B.Set(bar, "_textStarAmount", Text("txtStars", stars.transform, 30, 0));
            B.Set(bar, "_btnTopLeftMenu", Off(Button("BtnTopLeftMenu", go.transform, -440, 0, null).gameObject));
            B.Set(bar, "_btnTopLeftBack", Off(Button("BtnTopLeftBack", go.transform, -440, 0, null).gameObject));
            B.Set(bar, "_itemsTopBar", new[] { coins, stars });
            B.Set(bar, "_textCoinReceive", Off(Text("txtCoinReceive", go.transform, 300, -100).gameObject));
            return bar;
        }

        static void Splash(Transform c)
        {
            GameObject go = Fill("SplashPanel", c, typeof(Image));
            SplashPanel splash = go.AddComponent<SplashPanel>();
            GameObject loading = Rect("pnlLoadingText", go.transform, 0, -600, 600, 100);
            B.Text("txtLoading", loading.transform, "Loading...");
            B.Set(splash, "_loadingTextPanel", loading.transform);
            B.Set(splash, "_titleMaskPanel", Rect("pnlTitleMask", go.transform, 0, 300, 900, 300, typeof(Image)).transform);
            B.Set(splash, "_spinnerPanel", Rect("pnlSpinner", go.transform, 0, -400, 150, 150, typeof(Image)).transform);
        }

        static GameObject Fill(string name, Transform parent, params Type[] components)
        {
            GameObject go = Stretch(name, parent, 0, 0, 0, 0);
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        static GameObject At(GameObject go, float x, float y)
        {
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        // ---- Level selection map ----

        static GameObject LevelSelection(Transform c)
        {
            GameObject go = Off(Stretch("LevelSelectionScreen", c));
            LevelSelectionScreen s = go.AddComponent<LevelSelectionScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));

            GameObject bgView = Fill("ScrollBackground", go.transform, typeof(ScrollRect));
            GameObject bgContent = Stretch("Content", bgView.transform);
            ScrollRect bgScroll = bgView.GetComponent<ScrollRect>();
            bgScroll.content = (RectTransform)bgContent.transform;
            GameObject view = Fill("ScrollButtons", go.transform, typeof(ScrollRect), typeof(ContentSizeChanged));
            GameObject content = Stretch("Content", view.transform);
            ScrollRect scroll = view.GetComponent<ScrollRect>();
            scroll.content = (RectTransform)content.transform;
            scroll.onValueChanged.AddListener(s.SetBackgroundPosition);
            GameObject levelsContent = Stretch("LevelsContent", content.transform);
            GameObject start = At(Rect("StartLocation", content.transform, 0, 0, 100, 100), 340, 1700);
            GameObject bonusReference = At(Rect("BonusLevelsReference", content.transform, 0, 0, 10, 10), 940, 960);

            // The avatar that walks the map; its trigger collects the rewards it passes.
            GameObject player = At(Rect("Player", content.transform, 0, 0, 100, 100), 340, 1700);
            Trigger(player, 40, 40);
            PlayerLevelSelectionAnimation avatar = player.AddComponent<PlayerLevelSelectionAnimation>();
            GameObject body = Stretch("pnlZaltevik", player.transform);
            Image baseImg = Image("imgBase", body.transform), socket = Image("imgSocket", baseImg.transform), eye = Image("imgEye", socket.transform);
            Image pupil = Image("imgPupil", eye.transform);
            GameObject transporting = Off(Stretch("pnlTransporting", player.transform));
            Image("imgTransporting", transporting.transform);
            B.Set(avatar, "_levelSelectionScreen", s);
            B.Set(avatar, "_playerTransporting", transporting);
            B.Set(avatar, "_playerObj", body);
            B.Set(avatar, "_pupil", pupil);
            B.Set(avatar, "_playPupil", Sprite("playPupil"));

            GameObject builders = B.Ui("Builders", go.transform);
            LevelSelectionBuilder builder = builders.AddComponent<LevelSelectionBuilder>();
            RegionBuilder regions = builders.AddComponent<RegionBuilder>();
            MechanicTooltipBuilder tooltips = builders.AddComponent<MechanicTooltipBuilder>();
            LevelRewardPickupBuilder rewards = builders.AddComponent<LevelRewardPickupBuilder>();
            GameObject coin = UiPrefabs.Get(UiPrefabs.Map + "RewardCoin"), battery = UiPrefabs.Get(UiPrefabs.Map + "RewardBattery");
            GameObject chest = UiPrefabs.Get(UiPrefabs.Map + "Chest"), bonusButton = UiPrefabs.Get(UiPrefabs.Map + "BonusButton");
            GameObject bonusStart = UiPrefabs.Get(UiPrefabs.Map + "BonusBeginTrack"), bonusLine = UiPrefabs.Get(UiPrefabs.Map + "BonusStraightLine");
            GameObject bonusWarning = UiPrefabs.Get(UiPrefabs.Map + "BonusWarning"), waypoint = UiPrefabs.Get(UiPrefabs.Map + "BonusExtraWaypoint");
            GameObject bgItem = UiPrefabs.Get(UiPrefabs.Ui + "BackgroundItem"), region = UiPrefabs.Get(UiPrefabs.Map + "RegionBackground");
            B.Set(rewards, "_rewardRoCoinPrefab", coin);
            B.Set(rewards, "_rewardBatteryPrefab", battery);
            B.Set(tooltips, "_tooltipPrefab", UiPrefabs.Get(UiPrefabs.Map + "MechanicTooltip"));
            B.Set(tooltips, "_mechanics", Mechanics<MechanicTooltipBuilder.MechanicConfig>((t, i) => new MechanicTooltipBuilder.MechanicConfig { mechanicType = t, mechanicIcon = i }));
            B.Set(regions, "_mainScrollRect", bgScroll);
            B.Set(regions, "_backgroundContentPrefab", region);
            B.Set(regions, "_backgroundItemPrefab", bgItem);
            B.Set(regions, "_barrierPrefab", UiPrefabs.Get(UiPrefabs.Map + "Barrier"));
            B.Set(builder, "_regionBuilder", regions);
            B.Set(builder, "_mechanicTooltipBuilder", tooltips);
            B.Set(builder, "_levelRewardPickupBuilder", rewards);
            B.Set(builder, "_normalLevelTrackPrefab", UiPrefabs.Get(UiPrefabs.Map + "LevelTrack"));
            B.Set(builder, "_levelsContent", levelsContent.transform);
            B.Set(builder, "_bonusStartLinePrefab", bonusStart);
            B.Set(builder, "_bonusStraightLinePrefab", bonusLine);
            B.Set(builder, "_chestPrefab", chest);
            B.Set(builder, "_bonusWarningPrefab", bonusWarning);
            B.Set(builder, "_bonusExtraWaypoint", waypoint);
            B.Set(builder, "_bonusButtonPrefab", bonusButton);
            B.Set(builder, "_bonusLevelsReferencePoint", bonusReference);
            B.Set(builder, "_unlockedLockIcon", Sprite("unlockedLock"));
            B.Set(builder, "_textEnabledColor", Color.white);
            B.Set(builder, "_textDisabledColor", new Color(0.5f, 0.5f, 0.5f, 1f));

            B.Set(s, "_baseImage", baseImg);
            B.Set(s, "_socketImage", socket);
            B.Set(s, "_eyeImage", eye);
            B.Set(s, "_levelSelectionBuilder", builder);
            B.Set(s, "_backgroundItemPrefab", bgItem);
            B.Set(s, "_backgroundContentPrefab", region);
            B.Set(s, "_backgroundScrollRect", bgScroll);
            B.Set(s, "_backgroundScrollRectContent", bgContent);
            B.Set(s, "_buttonScrollRect", scroll);
            B.Set(s, "_buttonScrollRectContent", content);
            B.Set(s, "_playerObject", player);
            B.Set(s, "_startLocation", start);
            B.Set(s, "_textColorEnabled", Color.white);
            B.Set(s, "_textColorDisabled", new Color(0.5f, 0.5f, 0.5f, 1f));
            B.Set(s, "_rewardRoCoinPrefab", coin);
            B.Set(s, "_rewardBatteryPrefab", battery);
            B.Set(s, "_bonusButtonPrefab", bonusButton);
            B.Set(s, "_bonusLevelXPosition", bonusReference);
            B.Set(s, "_bonusStartLinePrefab", bonusStart);
            B.Set(s, "_bonusStraightLinePrefab", bonusLine);
            B.Set(s, "_chestPrefab", chest);
            B.Set(s, "_bonusWarningPrefab", bonusWarning);
            B.Set(s, "_bonusExtraWaypoint", waypoint);
            B.Set(s, "_tooltipBuilder", tooltips);
            B.Set(s, "_facebookFriendPrefab", UiPrefabs.Get(UiPrefabs.Map + "facebookFriend"));
            B.Set(s, "_pnlAnalyticsTurnedOff", Off(Stretch("pnlAnalyticsTurnedOff", go.transform)));

            Button("BtnOpenShop", go.transform, 400, -860, s.BtnOpenShop);
            Button("BtnOpenSkinShop", go.transform, -400, -860, s.BtnOpenSkinShop);
            GameObject login = Rect("pnlFacebookLogIn", go.transform, 0, -860, 300, 100);
            Button("BtnLoginFacebook", login.transform, 0, 0, () => MazeGame.Managers.Manager<FacebookManager>.Instance.BtnLoginFacebook());
            GameObject logout = Off(Rect("pnlFacebookLogOut", go.transform, 0, -760, 300, 100));
            Button("BtnLogoutFacebook", logout.transform, 0, 0, () => MazeGame.Managers.Manager<FacebookManager>.Instance.BtnLogoutFacebook());
            B.Set(s, "_facebookLogInPnl", login);
            B.Set(s, "_facebookLogOutPnl", logout);
            // Beta tools: the level editor and the test level pop-ups (hidden in release builds).
            GameObject beta = Rect("pnlBeta", go.transform, 0, 700, 1000, 100, typeof(DisableObjectWhenRunningAsRelease));
            Button("BtnOpenLevelEditor", beta.transform, -300, 0, s.BtnOpenLevelEditor);
            Button("BtnTestLevel", beta.transform, 0, 0, s.BtnTestLevelShowPopUp);
            Button("BtnTestWorld", beta.transform, 300, 0, s.BtnTestWorldShowPopUp);
            Blanks(s);
            return go;
        }

        // One entry per mechanic (None included, as the lookups expect), each with a placeholder icon.
        static T[] Mechanics<T>(Func<UnlocksMechanic, Sprite, T> make)
        {
            Array all = Enum.GetValues(typeof(UnlocksMechanic));
            T[] a = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                UnlocksMechanic m = (UnlocksMechanic)all.GetValue(i);
                a[i] = make(m, Sprite("icon" + m, 80, 80));
            }
            return a;
        }

        // ---- In-game HUD ----

        static GameObject Game(Transform c, LevelManager levels, LayoutManager layout, CameraControl cameraControl)
        {
            GameObject go = Off(Stretch("GameScreen", c));
            GameScreen s = go.AddComponent<GameScreen>();
            B.Set(s, "_backgroundContent", Stretch("pnlBackground", go.transform).transform);
            B.Set(s, "_backgroundItemPrefab", UiPrefabs.Get(UiPrefabs.Ui + "BackgroundItem"));
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            B.Set(s, "_cameraControl", cameraControl);

            // The playground between the bars: LayoutManager fits the level into it.
            GameObject game = Stretch("pnlGame", go.transform, 0, 250, 0, 250);
            B.Set(layout, "_gameRectTransform", game);
            B.Set(layout, "_panelLevelNoInventory", Stretch("pnlLevelNoInventory", go.transform, 0, 100, 0, 250));
            B.Set(layout, "_panelContainer", Stretch("pnlContainer", go.transform));
            Blanks(layout);
            B.Set(s, "_levelPanel", game);

            GameObject top = Stretch("pnlTop", go.transform, 0, Screen.height - 250, 0, 150);
            B.Set(s, "_topPanel", top);
            GameObject battery = Rect("Battery", top.transform, -250, 0, 300, 80);
            _hudBattery = battery.AddComponent<Battery>();
            B.Set(_hudBattery, "_fillImage", Rect("imgFill", battery.transform, 0, 0, 280, 60, typeof(Image)));
            B.Set(s, "_transformEnergyIcon", Rect("imgEnergyIcon", top.transform, -430, 0, 60, 60, typeof(Image)));
            GameObject stars = Rect("pnlStars", top.transform, 100, 0, 300, 80);
            GameObject money = Off(Rect("pnlMoney", top.transform, 100, 0, 300, 80));
            GameObject[] starIcons = new GameObject[3], moneyIcons = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                starIcons[i] = Rect("imgStar" + i, stars.transform, -100 + 100 * i, 0, 80, 80, typeof(Image));
                moneyIcons[i] = Rect("imgMoney" + i, money.transform, -100 + 100 * i, 0, 80, 80, typeof(Image));
            }
            B.Set(s, "_starHolder", stars);
            B.Set(s, "_moneyHolder", money);
            B.Set(s, "_starIcons", starIcons);
            B.Set(s, "_moneyIcons", moneyIcons);
            B.Set(s, "_panicButton", Button("BtnPanic", top.transform, 300, 0, s.BtnPanicButton));
            B.Set(s, "_restartButton", Button("BtnRestart", top.transform, 450, 0, s.BtnRestart));
            Button zoom = Button("BtnZoom", top.transform, 450, -150, s.BtnZoomInOut);
            zoom.interactable = false;
            B.Set(s, "_zoomImage", zoom.GetComponent<Image>());
            B.Set(s, "_zoomTransform", zoom.transform);
            B.Set(s, "_zoomOutSprite", Sprite("zoomOut"));
            B.Set(s, "_zoomInSprite", Sprite("zoomIn"));

            GameObject bottom = Stretch("pnlBottom", go.transform, 0, 0, 0, Screen.height - 250);
            B.Set(s, "_bottomPanel", bottom);
            Inventory(s, bottom.transform);

            B.Set(s, "_bonusLevelPanel", Rect("pnlBonusLevel", go.transform, 0, -700, 1080, 150, typeof(Image)));
            B.Set(s, "_bonusLevelPanelNoInventory", Rect("pnlBonusLevelNoInventory", go.transform, 0, -850, 1080, 150, typeof(Image)));
            B.Set(s, "_hintPanel", HintPanel("pnlHint", go.transform));
            B.Set(s, "_togglePauseOverlay", Off(Fill("pnlTogglePause", go.transform, typeof(Image))));
            // Swipe tests of beta builds.
            GameObject tests = Rect("pnlTests", go.transform, 0, 600, 900, 100, typeof(DisableObjectWhenRunningAsRelease));
            B.Set(s, "_currentTestText", Text("txtSwipeTest", tests.transform, -300, 0));
            B.Set(s, "_currentDirectionTestText", Text("txtDirectionTest", tests.transform, 0, 0));
            B.Set(s, "_currentAngleTestText", Text("txtAngleTest", tests.transform, 300, 0));
            Button("BtnIncreaseTest", tests.transform, -300, -100, s.BtnIncreaseTest);
            Button("BtnIncreaseDirectionTest", tests.transform, 0, -100, s.BtnIncreaseDirectionTest);
            Button("BtnIncreaseAngleTest", tests.transform, 300, -100, s.BtnIncreaseAngleTest);
            return go;
        }

        // ---- Chest opening ----

        static GameObject ReceiveReward(Transform c)
        {
            GameObject go = Off(Stretch("ReceiveRewardScreen", c));
            ReceiveRewardScreen s = go.AddComponent<ReceiveRewardScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            B.Set(s, "_animatorChest", Rect("Chest", go.transform, 0, 0, 400, 400, typeof(Animator)).GetComponent<Animator>());
            Transform chest = go.transform.Find("Chest");
            B.Set(s, "_chestObjectClosed", Rect("imgChestClosed", chest, 0, 0, 400, 400, typeof(Image)));
            B.Set(s, "_chestObjectOpened", Off(Rect("imgChestOpened", chest, 0, 0, 400, 400, typeof(Image))));
            B.Set(s, "_positionToStartFrom", Rect("pnlStart", go.transform, 0, 0, 10, 10));
            B.Set(s, "_positionToStartFromCoinAndBattery", Rect("pnlStartCoinAndBattery", go.transform, 0, 100, 10, 10));
            B.Set(s, "_positionsToTweenTo", new[]
            {
                (RectTransform)Rect("pnlSlot0", go.transform, -300, 400, 10, 10).transform,
                (RectTransform)Rect("pnlSlot1", go.transform, 0, 400, 10, 10).transform,
                (RectTransform)Rect("pnlSlot2", go.transform, 300, 400, 10, 10).transform
            });
            B.Set(s, "_coinReceivePrefab", UiPrefabs.Get(UiPrefabs.Ui + "RewardCoinCard"));
            B.Set(s, "_batteryReceivePrefab", UiPrefabs.Get(UiPrefabs.Ui + "RewardBatteryCard"));
            B.Set(s, "_skinReceivePrefab", UiPrefabs.Get(UiPrefabs.Ui + "RewardSkinCard"));
            B.Set(s, "_continueButton", Button("BtnContinue", go.transform, 0, -700, s.BtnContinue));
            B.Set(s, "_textSubHeader", Text("txtSubHeader", go.transform, 0, 600));
            return go;
        }
    }
}
