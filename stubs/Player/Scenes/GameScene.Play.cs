// Player: the Game scene's parts for playing a level: the in-game inventory, the level completed screen and pop-up, the revive pop-up and the level failed screen.
using MazeGame.Core.Animation;
using MazeGame.Managers;
using MazeGame.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        // The inventory bar: pacman coins (image, count, the spot picked-up coins fly to), the four key
        // colours (image, counter > count) and, at the right edge, the walkway item: pressed and dragged
        // (or pressed, then a tile clicked) onto a floor, it lays a bridge over a river joint.
        static void Inventory(GameScreen s, Transform bottom)
        {
            GameObject inventory = Fill("pnlInventory", bottom, typeof(HorizontalLayoutGroup));
            B.Set(s, "_inventoryLayoutGroup", inventory.GetComponent<HorizontalLayoutGroup>());
            GameObject pacman = Rect("InvPacmanKey", inventory.transform, -400, 0, 120, 120, typeof(PacmanCoinPickupAnimation));
            LevelPrefabs.Anim(pacman, "CoinPickUpTop");
            Image("imgKey", pacman.transform);
            B.Text("txtAmount", pacman.transform, "0");
            B.Ui("pnlTarget", pacman.transform);
            B.Set(s, "_invPacmanKey", pacman);
            GameObject[] keys = new GameObject[4];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = Rect("InvKey" + i, inventory.transform, -250 + 130 * i, 0, 120, 120, typeof(KeyPickupAnimation));
                LevelPrefabs.Anim(keys[i], "PickUpKey", "UsePickUp");
                Image("imgKey", keys[i].transform);
                B.Text("txtAmount", B.Ui("pnlCounter", keys[i].transform).transform, "0");
            }
            B.Set(s, "_invKeys", keys);

            GameObject walkway = Rect("InvWalkway", bottom, 0, 0, 140, 140, typeof(Image), typeof(Button));
            RectTransform rt = (RectTransform)walkway.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(1f, 0.5f);
            rt.anchoredPosition = new Vector2(-38, 0);
            WalkWayPickUpItem item = walkway.AddComponent<WalkWayPickUpItem>();
            Image("imgLocked", walkway.transform);
            Image("imgItem", walkway.transform);
            B.Text("txtAmount", B.Ui("pnlAmount", walkway.transform).transform, "0");
            B.Set(item, "_selection", Off(Image("imgSelection", walkway.transform).gameObject));
            item.PrefabPickUpItem = LevelPrefabs.Prefab("WalkWayBuilder");
            B.Set(item, "_highlightValidPrefab", LevelPrefabs.Prefab("BridgeValid"));
            B.Set(item, "_highlightInvalidPrefab", LevelPrefabs.Prefab("BridgeInvalid"));
            B.Set(item, "_floorLayer", LevelPrefabs.FloorMask);
            B.Set(s, "_inventoryPickUpItems", new InventoryPickupItem[] { item });
            B.Set(s, "_walkwayTransform", walkway);
        }

        // The stars (bonus levels: coins) pop in one by one and fly to the top, beside the player's skin.
        static GameObject LevelCompleted(Transform c)
        {
            GameObject go = Off(Stretch("LevelCompletedScreen", c));
            LevelCompletedScreen s = go.AddComponent<LevelCompletedScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            B.Set(s, "_backgroundImage", Fill("imgBackground", go.transform, typeof(Image)).GetComponent<Image>());
            B.Set(s, "_backgroundSpriteNormal", Sprite("completedNormal"));
            B.Set(s, "_backgroundSpriteBonus", Sprite("completedBonus"));
            GameObject stars = Rect("pnlStars", go.transform, 0, 500, 800, 250);
            GameObject coins = Rect("pnlCoins", go.transform, 0, 500, 800, 250);
            B.Set(s, "_holderStars", stars);
            B.Set(s, "_holderCoins", coins);
            B.Set(s, "_parentstarIcons", stars.transform);
            B.Set(s, "_starIcons", Icons("Star", stars.transform));
            B.Set(s, "_coinIcons", Icons("Coin", coins.transform));
            B.Set(s, "_endPositionStars", Rect("pnlStarsEnd", go.transform, 0, 850, 80, 80));
            Skin(s, Rect("pnlPlayer", go.transform, 0, 0, 400, 400).transform, true);
            B.Set(s, "_positionMouthBig", Rect("pnlMouthBig", go.transform, 0, -80, 10, 10));
            B.Set(s, "_positionMouthSmall", Rect("pnlMouthSmall", go.transform, 0, -60, 10, 10));
            B.Set(s, "_textBox", Off(Rect("pnlTextBox", go.transform, 0, -300, 800, 200, typeof(Image))));
            B.Set(s, "_textPlayerType", Text("txtPlayerType", go.transform, 0, -700));
            var cannons = new System.Collections.Generic.List<ParticleSystem>();
            for (int i = 0; i < 6; i++)
            {
                cannons.Add(Rect("Confetti" + i, go.transform, 0, -300 + 100 * i, 10, 10, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            }
            B.Set(s, "_confettiCannons", cannons);
            return go;
        }

        // Three icons, each on a holder with an image of its own: the icons pop in, the holders fade and fly.
        static GameObject[] Icons(string name, Transform parent)
        {
            GameObject[] icons = new GameObject[3];
            for (int i = 0; i < icons.Length; i++)
            {
                GameObject holder = Rect("pnl" + name + i, parent, -250 + 250 * i, 0, 200, 200, typeof(Image));
                icons[i] = Rect("img" + name, holder.transform, 0, 0, 200, 200, typeof(Image));
            }
            return icons;
        }

        // The player's skin images (base > socket > eye, and the mouth) under parent, set on the fields
        // that the completed and failed screens and the completed pop-up name.
        static void Skin(Component target, Transform parent, bool mouth, string prefix = "_")
        {
            Image baseImage = Image("imgBase", parent), socket = Image("imgSocket", baseImage.transform), eye = Image("imgEye", socket.transform);
            string Field(string n) => prefix == "_" ? prefix + n : prefix + char.ToUpper(n[0]) + n.Substring(1);
            B.Set(target, Field("baseImage"), baseImage);
            B.Set(target, Field("socketImage"), socket);
            B.Set(target, Field("eyeImage"), eye);
            if (mouth)
            {
                B.Set(target, "_mouthImage", Image("imgMouth", baseImage.transform));
            }
        }

        // Shown after the completed screen when LevelCompleteFlow is not "levelselection" (or in beta
        // builds): the stars (bonus: bags), the next mechanic or a quote, and next, replay, map and hint.
        static GameObject LevelCompletedPopUp(Transform c)
        {
            GameObject go = Off(Stretch("LevelCompletedPopUp", c));
            LevelCompletedPopup p = go.AddComponent<LevelCompletedPopup>();
            B.Set(p, "_backgroundImage", Fill("imgBackground", go.transform, typeof(Image)).GetComponent<Image>());
            B.Set(p, "_normalBackgroundSprite", Sprite("completedNormal"));
            B.Set(p, "_bonusBackgroundSprite", Sprite("completedBonus"));
            GameObject modal = Rect("pnlModal", go.transform, 0, 0, 900, 529.2f, typeof(Image));
            B.Set(p, "_modalPanel", modal);
            B.Set(p, "_levelNrText", Text("txtLevelNr", modal.transform, 0, 400));
            GameObject stars = Rect("pnlStars", modal.transform, 0, 250, 800, 200);
            GameObject bags = Rect("pnlBags", modal.transform, 0, 250, 800, 200);
            B.Set(p, "_holderStars", stars);
            B.Set(p, "_holderBags", bags);
            GameObject[] starIcons = new GameObject[3], bagIcons = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                starIcons[i] = Rect("imgStar" + i, stars.transform, -250 + 250 * i, 0, 180, 180, typeof(Image));
                bagIcons[i] = Rect("imgBag" + i, bags.transform, -250 + 250 * i, 0, 180, 180, typeof(Image));
            }
            B.Set(p, "_stars", starIcons);
            B.Set(p, "_bags", bagIcons);
            Skin(p, Rect("pnlPlayer", modal.transform, -300, 50, 200, 200).transform, false, "_player");

            GameObject info = Rect("pnlTextInfoBox", modal.transform, 0, -50, 800, 250, typeof(Image));
            GameObject mechanic = Rect("pnlNewMechanic", info.transform, 0, 0, 800, 250);
            B.Set(p, "_textMechanic", Text("txtMechanic", mechanic.transform, 100, 0));
            B.Set(p, "_iconMechanic", Rect("imgMechanic", mechanic.transform, -250, 0, 100, 100, typeof(Image)));
            GameObject quote = Rect("pnlInfoText", info.transform, 0, 0, 800, 250);
            B.Set(p, "_titleInfoBox", Text("txtInfoTitle", quote.transform, 0, 80));
            B.Set(p, "_textInfoBox", Text("txtInfo", quote.transform, 0, 0));
            B.Set(p, "_textInfoBoxPanel", info);
            B.Set(p, "_newMechanic", mechanic);
            B.Set(p, "_textBox", quote);
            B.Set(p, "_mechanics", Mechanics<LevelCompletedPopup.MechanicConfig>((t, i) => new LevelCompletedPopup.MechanicConfig { mechanicType = t, mechanicIcon = i }));

            // One button row per kind of level; the play label and restart images are the code's fields.
            foreach (bool bonus in new[] { false, true })
            {
                GameObject row = Rect(bonus ? "pnlButtonsBonus" : "pnlButtonsNormal", modal.transform, 0, -350, 900, 200);
                Button play = Button("BtnPlayNextLevel", row.transform, 300, 0, p.BtnPlayNextLevel);
                Button restart = Button("BtnRestartLevel", row.transform, 100, 0, p.BtnRestartLevel, "Replay");
                Button("BtnGoToLevelSelection", row.transform, -100, 0, p.BtnGoToLevelSelection, "Levels");
                Button("BtnShowHint", row.transform, -300, 0, p.BtnShowHint, "Solution");
                B.Set(p, bonus ? "_buttonPannelBonus" : "_buttonPannelNormal", row);
                B.Set(p, bonus ? "_imgRestartBtnBonus" : "_imgRestartBtnNormal", restart.GetComponent<Image>());
                // Unity's Material has no parameterless constructor and needs a shader or a
                // material to copy. This stub makes one with only a name set.
                B.Set(p, bonus ? "_imgHighLightMaterialBonusLevel" : "_imgHighLightMaterialNormalLevel", new Material { name = "highlight" });
                if (!bonus)
                {
                    B.Set(p, "_textPlayButton", B.Text("txtPlay", play.transform));
                }
            }
            return go;
        }

        // Out of energy: five seconds to choose (its bar counts down), then the level fails.
        static GameObject Revive(Transform c)
        {
            GameObject go = Off(Stretch("RevivePopUp", c));
            RevivePopUp p = go.AddComponent<RevivePopUp>();
            GameObject panel = Rect("pnlRevive", go.transform, 0, 0, 900, 900, typeof(Image));
            Text("txtTitle", panel.transform, 0, 350, "Out of energy!");
            B.Set(p, "_countDownFill", Rect("imgCountDown", panel.transform, 0, 150, 600, 60, typeof(Image)));
            Button("BtnReviveBattery", panel.transform, -200, -50, p.BtnReviveBattery, "Use a battery");
            B.Set(p, "_reviveVideoButton", Button("BtnReviveVideo", panel.transform, 200, -50, p.BtnReviveVideo, "Watch a video"));
            Button("BtnRestartLevel", panel.transform, 0, -250, p.BtnRestartLevel, "Restart");
            return go;
        }

        // The player's eye closes and a battery blinks; restart, solution, skip (on the highest level) or the map.
        static GameObject LevelFailed(Transform c)
        {
            GameObject go = Off(Stretch("LevelFailedScreen", c));
            LevelFailedScreen s = go.AddComponent<LevelFailedScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject player = Rect("pnlPlayer", go.transform, 0, 300, 400, 400);
            Skin(s, player.transform, false);
            Image battery = Image("imgBattery", player.transform);
            B.Set(s, "_battery", battery);
            B.Set(s, "_batteryLight", Off(Image("imgBatteryLight", battery.transform).gameObject));
            B.Set(s, "_waitScaleTimeEye", 1f);
            B.Set(s, "_scaleTimeEye", 0.5f);
            B.Set(s, "_batteryBlinkTimeMin", 0.2f);
            B.Set(s, "_batteryBlinkTimeMax", 0.8f);
            GameObject first = Off(Rect("pnlButtonsFirst", go.transform, 0, -400, 900, 300));
            Button("BtnExitPanelFirst", first.transform, 0, 0, s.BtnExitPanelFirst, "Continue");
            B.Set(s, "_btnPanelFirst", first);
            GameObject second = Rect("pnlButtonsSecond", go.transform, 0, -400, 900, 300, typeof(ContentSizeFitter));
            B.Set(s, "_btnPanelSecond", second);
            B.Set(s, "_sizeFitterButtons", second.GetComponent<ContentSizeFitter>());
            Button("BtnRestartLevel", second.transform, 0, 100, s.BtnRestartLevel, "Restart");
            Button solution = Button("BtnShowSolution", second.transform, -250, -50, s.BtnShowSolution, "Solution");
            GameObject solutionCoin = Rect("iconCoin", solution.transform, 60, 0, 40, 40, typeof(Image));
            B.Set(s, "_coinObjectSolution", solutionCoin);
            B.Set(s, "_textCostSolution", Text("txtCostSolution", solutionCoin.transform, 0, 0));
            Button skip = Button("BtnSkipLevel", second.transform, 250, -50, s.BtnSkipLevel, "Skip");
            B.Set(s, "_skipButton", skip);
            B.Set(s, "_textCostSkip", Text("txtCostSkip", Rect("iconCoin", skip.transform, 60, 0, 40, 40, typeof(Image)).transform, 0, 0));
            Button("BtnLevelSelection", second.transform, 0, -200, s.BtnLevelSelection, "Levels");
            return go;
        }
    }
}
