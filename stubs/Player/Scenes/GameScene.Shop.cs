// Player: the Game scene's coin and skin parts: shop pop-up and screen, coin-or-video pop-ups, store and video errors, hint panel, skin screens and the Skin prefab.
using MazeGame.Managers;
using MazeGame.UI;
using UnityEngine;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        // The coin shop: ShopItem buttons are made in pnlItems; no-ads, restore, a rewarded video, and (InsufficientFunds) more offers on the Shop screen.
        static GameObject ShopPopup(Transform c)
        {
            GameObject go = Off(Stretch("ShopPopUp", c));
            ShopPopUp p = go.AddComponent<ShopPopUp>();
            InsufficientFunds funds = go.AddComponent<InsufficientFunds>();
            GameObject panel = Rect("pnlHolder", go.transform, 0, 0, 900, 1400, typeof(Image));
            Text("txtTitle", panel.transform, 0, 600, "Coins");
            B.Set(p, "_pnlHolder", panel);
            B.Set(p, "_shopItemPrefab", UiPrefabs.Get(UiPrefabs.Ui + "ShopItem"));
            B.Set(p, "_buttonTransformHolder", Rect("pnlItems", panel.transform, 0, 200, 800, 600, typeof(VerticalLayoutGroup)).transform);
            GameObject noAds = Button("BtnBuyNoAds", panel.transform, -200, -300, p.BtnBuyNoAds, "Remove ads").gameObject;
            B.Set(p, "_removeAdsButton", noAds);
            B.Set(p, "_txtCostNoAds", Text("txtCostNoAds", noAds.transform, 0, -40));
            B.Set(p, "_restoreButton", Button("BtnRestorePurchases", panel.transform, 200, -300, () => Manager<EconomyManager>.Instance.RestoreApplePurchases(), "Restore").gameObject);
            Button video = Button("BtnWatchRewardedVideo", panel.transform, 0, -450, p.BtnWatchRewardedVideo, "Watch video +150");
            B.Set(p, "_rewardedVideoButton", video);
            B.Set(p, "_objDisabledOverlayRewardedVideo", Off(Rect("imgDisabled", video.transform, 0, 0, 200, 100, typeof(Image))));
            Button("BtnBuyMore", panel.transform, 0, -580, funds.BtnBuyMore, "More offers");
            Button("BtnClose", panel.transform, 400, 650, p.BtnClosePopUp);
            return go;
        }

        // The Shop screen: three coin packs, two battery packs, the bundle (cost and amount texts found by tag), no-ads, videos for coins or a battery.
        static GameObject ShopScreen(Transform c)
        {
            GameObject go = Off(Stretch("ShopScreen", c));
            MazeGame.UI.Shop.Shop s = go.AddComponent<MazeGame.UI.Shop.Shop>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject[] coins = new GameObject[3], batteries = new GameObject[2];
            for (int i = 0; i < coins.Length; i++)
            {
                coins[i] = Pack("BtnCoinPack" + (i + 1), go.transform, -300 + 300 * i, 500, 1);
            }
            for (int i = 0; i < batteries.Length; i++)
            {
                batteries[i] = Pack("BtnBatteryPack" + (i + 1), go.transform, -150 + 300 * i, 250, 1);
            }
            B.Set(s, "_coinObjects", coins);
            B.Set(s, "_batterieObjects", batteries);
            B.Set(s, "_comboObjects", new[] { Pack("BtnBundle", go.transform, 0, 0, 2) });
            GameObject noAds = Rect("pnlBuyNoAds", go.transform, 0, -250, 600, 150);
            Button("BtnBuyNoAds", noAds.transform, 0, 0, () => Manager<EconomyManager>.Instance.BuyNonConsumableItem(IAPurchaseManager.NonConsumableProducts.noads), "Remove ads");
            B.Set(s, "_pnlBuyNoAds", noAds);
            Button coinVideo = Button("BtnWatchAdRocoin", go.transform, -200, -500, s.BtnWatchAdRocoin, "Video");
            Button batteryVideo = Button("BtnWatchAdBatteries", go.transform, 200, -500, s.BtnWatchAdBatteries, "Video");
            B.Set(s, "_rewardCoinBtn", coinVideo);
            B.Set(s, "_rewardBatteryBtn", batteryVideo);
            B.Set(s, "_rewardVideoCoin", Text("txtRewardCoin", coinVideo.transform, 0, -60));
            B.Set(s, "_rewardVideoBattery", Text("txtRewardBattery", batteryVideo.transform, 0, -60));
            return go;
        }

        // A pack button: a cost text and one or two amount texts, tagged as Shop looks them up.
        static GameObject Pack(string name, Transform parent, float x, float y, int amounts)
        {
            GameObject b = Button(name, parent, x, y, null).gameObject;
            Tagged(Text("txtCost", b.transform, 0, -40).gameObject, "CostAmountItem");
            for (int i = 0; i < amounts; i++)
            {
                Tagged(Text("txtAmount" + i, b.transform, 0, 20 + 30 * i).gameObject, "ReceiveAmountItem");
            }
            return b;
        }

        // Skip (200 coins) or solution (350 coins), or the same for a rewarded video.
        static GameObject CoinOrReward(string name, Transform c, bool skip)
        {
            GameObject go = Off(Stretch(name, c));
            CoinOrRewardPopup p = go.AddComponent<CoinOrRewardPopup>();
            GameObject panel = Rect("pnlHolder", go.transform, 0, 0, 900, 900, typeof(Image));
            Text("txtTitle", panel.transform, 0, 350, skip ? "Skip this level?" : "Watch the solution?");
            Button buy = skip ? Button("BtnBuySkip", panel.transform, -200, -100, p.BtnBuySkip, "Skip") : Button("BtnBuyHint", panel.transform, -200, -100, p.BtnBuyVideoHint, "Solution");
            B.Set(p, skip ? "coinCostSkipText" : "coinCostHintText", Text("txtCost", buy.transform, 0, -60));
            B.Set(p, "_rewardedVideoButton", Button("BtnWatchVideo", panel.transform, 200, -100, skip ? p.BtnShowRewardedVideoSkip : p.BtnShowRewardedVideoHint, "Watch video"));
            Button("BtnCancel", panel.transform, 400, 400, p.BtnCancel);
            return go;
        }

        static GameObject ErrorLoadingIap(Transform c)
        {
            GameObject go = Off(Stretch("ErrorLoadingIAPPopUp", c));
            ErrorLoadingIAPPopUp p = go.AddComponent<ErrorLoadingIAPPopUp>();
            GameObject panel = Rect("pnlHolder", go.transform, 0, 0, 800, 600, typeof(Image));
            Text("txtMessage", panel.transform, 0, 150, "Loading the store...");
            B.Set(p, "_spinner", Rect("imgSpinner", panel.transform, 0, 0, 100, 100, typeof(Image)));
            Button("BtnClose", panel.transform, 350, 250, p.BtnClosePopUp);
            return go;
        }

        static GameObject VideoFailed(Transform c)
        {
            GameObject go = Off(Stretch("RewardedVideoFailedPopUp", c));
            RewardedVideoFailedPopup p = go.AddComponent<RewardedVideoFailedPopup>();
            GameObject panel = Rect("pnlHolder", go.transform, 0, 0, 800, 600, typeof(Image));
            Text("txtMessage", panel.transform, 0, 150, "The video could not be played.");
            B.Set(p, "_reviveButton", Button("BtnWatchVideoAgain", panel.transform, -150, -150, p.BtnWatchVideoAgain, "Try again"));
            Button("BtnCancel", panel.transform, 150, -150, p.BtnCancelReward, "No thanks");
            return go;
        }

        // The solution's controls: pause or resume, replay, play it yourself, back to the map.
        static GameObject HintPanel(string name, Transform parent)
        {
            GameObject go = Off(Stretch(name, parent));
            HintOptionsPanel h = go.AddComponent<HintOptionsPanel>();
            B.Set(h, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject bar = Rect("pnlHintOptions", go.transform, 0, -750, 1000, 150);
            Button pause = Button("BtnPauseHint", bar.transform, -375, 0, h.BtnPauseGame);
            B.Set(h, "_togglePauseRenderer", pause.GetComponent<Image>());
            B.Set(h, "_textTogglePause", Text("txtTogglePause", pause.transform, 0, 0, "Pause"));
            B.Set(h, "_pauseImage", Sprite("pause"));
            B.Set(h, "_resumeImage", Sprite("resume"));
            Button("BtnReplayHint", bar.transform, -125, 0, h.BtnReplayHint, "Replay");
            Button("BtnPlayLevel", bar.transform, 125, 0, h.BtnPlayLevel, "Play");
            Button("BtnGoToLevelSelection", bar.transform, 375, 0, h.BtnGoToLevelSelection, "Map");
            return go;
        }

        // The skins screen: the scroll list the Skin previews go in, the player's preview, buy (its price at child 1 > 0), equip.
        static GameObject CustomizeScreen(Transform c)
        {
            GameObject go = Off(Stretch("CustomizePlayerScreen", c));
            CustomizePlayerScreen s = go.AddComponent<CustomizePlayerScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject view = Rect("ScrollSkins", go.transform, 0, -400, 1080, 400, typeof(ScrollRect), typeof(ContentSizeChanged));
            GameObject content = Stretch("Content", view.transform);
            view.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            B.Set(s, "_scrollRect", view);
            B.Set(s, "_content", content.transform);
            GameObject player = Rect("Zaltevik", go.transform, 0, 300, 400, 400);
            ZaltevikAnimation anim = player.AddComponent<ZaltevikAnimation>();
            Image b = Image("imgBase", player.transform), socket = Image("imgSocket", b.transform), eye = Image("imgEye", socket.transform);
            B.Set(anim, "_baseImage", b);
            B.Set(anim, "_socketTransform", socket.transform);
            B.Set(anim, "_eyeTransform", eye.transform);
            B.Set(anim, "_transformToGoSocket", Rect("pnlSocketTarget", player.transform, 0, 20, 10, 10));
            B.Set(anim, "_transformToGoEye", Rect("pnlEyeTarget", socket.transform, 0, 20, 10, 10));
            B.Set(s, "_zaltevikAnimation", anim);
            B.Set(s, "_playerBaseImage", b);
            B.Set(s, "_playerSocketImage", socket);
            B.Set(s, "_playerEyeImage", eye);
            B.Set(s, "_titleName", Text("txtSkinName", go.transform, 0, 600));
            B.Set(s, "_normalType", Image("imgSkinType", go.transform));
            B.Set(s, "_bonusType", Off(Image("imgBonusType", go.transform).gameObject));
            Button buy = Off(Button("BtnBuySkin", go.transform, 0, -100, s.BtnBuySkin, "Buy").gameObject).GetComponent<Button>();
            Text("txtPrice", Rect("iconCoin", buy.transform, 60, 0, 40, 40, typeof(Image)).transform, 0, 0);
            B.Set(s, "_buySkinButton", buy);
            B.Set(s, "_equipSkinButton", Off(Button("BtnEquipSkin", go.transform, 0, -100, s.BtnEquipSkin, "Equip").gameObject));
            B.Set(s, "_equipedButton", Button("BtnEquiped", go.transform, 0, -100, null, "Equipped"));
            B.Set(s, "_equipSkinParticle", Rect("EquipParticle", player.transform, 0, 0, 10, 10, typeof(ParticleSystem)));
            Button("BtnShowExtraBonusSkinsPopUp", go.transform, 400, -100, s.BtnShowExtraBonusSkinsPopUp);
            return go;
        }

        // Shown after a bonus skin from a chest: the swap animation, then continue.
        static GameObject EquipSkin(Transform c)
        {
            GameObject go = Off(Stretch("EquipSkinScreen", c));
            EquipSkinScreen s = go.AddComponent<EquipSkinScreen>();
            B.Set(s, "_pnlBoundariesRectTransform", Stretch("pnlBoundaries", go.transform));
            GameObject player = Rect("Zaltevik", go.transform, 0, 200, 400, 400);
            Image b = Image("imgBase", player.transform), socket = Image("imgSocket", b.transform), eye = Image("imgEye", socket.transform);
            B.Set(s, "_playerBaseImage", b);
            B.Set(s, "_playerSocketImage", socket);
            B.Set(s, "_playerEyeImage", eye);
            B.Set(s, "_transformToGoSocket", Rect("pnlSocketTarget", player.transform, 0, 150, 10, 10));
            B.Set(s, "_transformToGoEye", Rect("pnlEyeTarget", socket.transform, 0, 150, 10, 10));
            B.Set(s, "_titleName", Text("txtSkinName", go.transform, 0, 600));
            Button("BtnContinue", go.transform, 0, -700, s.BtnContinue, "Continue");
            return go;
        }

        // Resources "Prefabs/MazeGamePrefabs/UI/Skin": one tile of the skins list, locked until Unlock.
        public static GameObject SkinPrefab()
        {
            GameObject go = B.Ui("Skin", null, typeof(Image), typeof(Button));
            ((RectTransform)go.transform).sizeDelta = new Vector2(200, 200);
            SkinPreview p = go.AddComponent<SkinPreview>();
            Image b = Image("imgBase", go.transform), s = Image("imgSocket", b.transform), e = Image("imgEye", s.transform);
            B.Set(p, "_baseImage", b);
            B.Set(p, "_socketImage", s);
            B.Set(p, "_eyeImage", e);
            B.Set(p, "_equipedBorderImage", Off(Image("imgEquipedBorder", go.transform).gameObject));
            B.Set(p, "_equipedCheckmarkImage", Off(Image("imgEquipedCheckmark", go.transform).gameObject));
            B.Set(p, "_selectedImage", Off(Image("imgSelected", go.transform).gameObject));
            B.Set(p, "_lockedImage", Image("imgLocked", go.transform).gameObject);
            B.Set(p, "_normalType", Image("imgType", go.transform));
            B.Set(p, "_bonusType", Off(Image("imgBonusType", go.transform).gameObject));
            return go;
        }
    }
}
