// Player: the UI prefabs (level selection map pieces, reward cards, tooltips, skin preview, ...) that Resources.Load and the UI scripts instantiate.
using MazeGame.Managers;
using MazeGame.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.GameScene;
using System.Linq;

namespace Player
{
    public static class UiPrefabs
    {
        public const string Ui = "Prefabs/MazeGamePrefabs/UI/";
        public const string Map = Ui + "LevelSelection/";

        // Level button art; look reads the sprite names.
        static readonly Sprite Locked = Sprite("locked", 120, 120), Playable = Sprite("playable", 140, 140), Finished = Sprite("finished", 140, 140), Skipped = Sprite("skipped", 140, 140);
        static readonly Sprite[] Stars = Sprites("stars", 3), BonusStars = Sprites("bonusStars", 3);

        public static GameObject Get(string path) => Resources.Load<GameObject>(path);

        public static void RegisterAll()
        {
            Prefabs.Register(Map + "LevelTrack", LevelTrack);
            Prefabs.Register(Map + "BonusButton", BonusButton);
            Prefabs.Register(Map + "BonusBeginTrack", BonusBeginTrack);
            Prefabs.Register(Map + "BonusStraightLine", () => Build.Ui("BonusStraightLine"));
            Prefabs.Register(Map + "BonusWarning", () => Build.Ui("BonusWarning"));
            Prefabs.Register(Map + "BonusExtraWaypoint", () => Tagged(Build.Ui("BonusExtraWaypoint"), "LsExtraWaypoints"));
            Prefabs.Register(Map + "Chest", Chest);
            Prefabs.Register(Map + "RewardCoin", () => RewardPickup("RewardCoin", "UICoin"));
            Prefabs.Register(Map + "RewardBattery", () => RewardPickup("RewardBattery", "UIBattery"));
            Prefabs.Register(Map + "RegionRewardCoin", () => Icon("RegionRewardCoin"));
            Prefabs.Register(Map + "RegionRewardBattery", () => Icon("RegionRewardBattery"));
            Prefabs.Register(Map + "RegionBackground", RegionBackground);
            Prefabs.Register(Map + "Barrier", () => Build.Ui("Barrier"));
            Prefabs.Register(Map + "MechanicTooltip", Tooltip);
            Prefabs.Register(Map + "facebookFriend", FacebookFriend);
            Prefabs.Register(Ui + "BackgroundItem", () => Build.Ui("BackgroundItem", null, typeof(Image)));
            Prefabs.Register(Ui + "Skin", SkinPrefab);
            Prefabs.Register(Ui + "FlyingCoin", () => Build.Ui("FlyingCoin", null, typeof(Image)));
            Prefabs.Register(Ui + "AmountText", () => Build.Ui("AmountText", null, typeof(TextMeshProUGUI)));
            Prefabs.Register(Ui + "RewardCoinCard", () => RewardCard("RewardCoinCard"));
            Prefabs.Register(Ui + "RewardBatteryCard", () => RewardCard("RewardBatteryCard"));
            Prefabs.Register(Ui + "RewardSkinCard", SkinCard);
            Prefabs.Register(Ui + "ShopItem", () => Blanks(Build.Ui("ShopItem", null, typeof(Image), typeof(Button)).AddComponent<ShopItem>()).gameObject);
        }

        // One track of the map: child 0 and 1 are its line pieces, then 8 level buttons from the top down.
        static GameObject LevelTrack()
        {
            GameObject track = Tagged(Build.Ui("LevelTrack", null, typeof(TrackLayout)), "LsNormalTrack");
            track.transform.localPosition = new Vector3(540, 1500, 0);
            ((RectTransform)track.transform).sizeDelta = new Vector2(1080, 1700);
            GameObject lines = Build.Ui("pnlPath", track.transform);
            GameObject mask = Rect("LinePathMask", lines.transform, 0, 0, 20, 0, typeof(RectMask2D));
            GameObject line = Rect("LinePath", mask.transform, 0, 0, 20, 1600, typeof(Image));
            GameObject dotted = Rect("DottedPath", lines.transform, 0, -800, 20, 1600, typeof(Image));
            Rect("imgLineStart", track.transform, 0, 80, 40, 40, typeof(Image));
            LevelSelectionPath path = track.AddComponent<LevelSelectionPath>();
            Build.Set(path, "_linePathMask", mask);
            Build.Set(path, "_linePath", line);
            Build.Set(path, "_dottedPath", dotted);
            float[] xs = { -200, 0, 200, 0, -200, 0, 200, 0 };
            for (int i = 0; i < 8; i++)
            {
                LevelButton(track.transform, xs[i], -200 * i, xs[(i + 1) % 8]);
            }
            return track;
        }

        static void LevelButton(Transform track, float x, float y, float nextX)
        {
            GameObject go = Rect("LevelButton", track, x, y, 160, 160, typeof(Button));
            LevelSelectionNormalLevelButton b = go.AddComponent<LevelSelectionNormalLevelButton>();
            ButtonLook(b, go.transform, "imgButton");
            Rect("pnlRewardPickupItem", go.transform, (nextX - x) / 2, -100, 60, 60);
        }

        // The parts that LevelSelectionLevelButton reads: the image (star overlay as its child 0), glow and number.
        static void ButtonLook(LevelSelectionLevelButton b, Transform parent, string imageName)
        {
            GameObject img = Tagged(Rect(imageName, parent, 0, 0, 150, 150, typeof(Image)), "LsBtnImg");
            img.GetComponent<Image>().sprite = Locked;
            Off(Rect("imgStars", img.transform, 0, -60, 120, 40, typeof(Image)));
            GameObject glow = Off(Tagged(Rect("imgGlow", parent, 0, 0, 160, 160, typeof(Image)), "LsGlowButton"));
            TextMeshProUGUI txt = Build.Text("txtLevel", parent);
            txt.gameObject.tag = "LsBtnTxt";
            Build.Set(b, "_lockedSprite", Locked);
            Build.Set(b, "_skippedSprite", Skipped);
            Build.Set(b, "_finishedSprite", Finished);
            Build.Set(b, "_finishedSprite1Star", Stars[0]);
            Build.Set(b, "_finishedSprite2Star", Stars[1]);
            Build.Set(b, "_finishedSprite3Star", Stars[2]);
            Build.Set(b, "_finishedSprite1BonusStar", BonusStars[0]);
            Build.Set(b, "_finishedSprite2BonusStar", BonusStars[1]);
            Build.Set(b, "_finishedSprite3BonusStar", BonusStars[2]);
            Build.Set(b, "_playableSprite", Playable);
            Build.Set(b, "_lockedColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            Build.Set(b, "_unlockedColor", Color.white);
            Build.Set(b, "_buttonImage", img);
            Build.Set(b, "_buttonText", txt);
            Build.Set(b, "_glowSprites", new[] { glow.GetComponent<Image>() });
        }

        static GameObject BonusButton()
        {
            GameObject go = Tagged(Build.Ui("BonusButton", null, typeof(Button)), "LsBonusBtn");
            ((RectTransform)go.transform).sizeDelta = new Vector2(150, 150);
            LevelSelectionBonusLevelButton b = go.AddComponent<LevelSelectionBonusLevelButton>();
            ButtonLook(b, go.transform, "imgBonusLevel");
            Rect("XPosNextBonus", go.transform, 0, 120, 10, 10);
            GameObject dotted = Rect("dottedLine", go.transform, 0, 150, 10, 150, typeof(Image));
            GameObject mask = Off(Rect("maskPathLine", go.transform, 0, 75, 10, 0, typeof(RectMask2D)));
            GameObject line = Rect("pathLine", mask.transform, 0, 0, 10, 300, typeof(Image));
            Build.Set(b, "_dottedLine", dotted);
            Build.Set(b, "_maskPathLine", mask);
            Build.Set(b, "_pathLine", line);
            return go;
        }

        // Start of a bonus branch: start line, straight line, the stars-needed label, end line.
        static GameObject BonusBeginTrack()
        {
            GameObject go = Build.Ui("BonusBeginTrack");
            GameObject start = Rect("startLine", go.transform, 0, 0, 300, 10, typeof(RectMask2D));
            Rect("ref", start.transform, 0, 0, 10, 10);
            GameObject straight = Off(Rect("startStraightLine", go.transform, 0, 0, 300, 10, typeof(Image)));
            Rect("ref", straight.transform, 0, 0, 10, 10);
            GameObject warning = Rect("bonusWarningLine", go.transform, 0, 60, 200, 60);
            GameObject stars = Rect("pnlStarsNeeded", warning.transform, 0, 0, 200, 60);
            Build.Text("txtStarsNeeded", stars.transform);
            Rect("imgLock", stars.transform, 70, 0, 40, 40, typeof(Image));
            Rect("endLine", go.transform, 0, 120, 10, 10);
            return go;
        }

        static GameObject Chest()
        {
            GameObject go = Tagged(Build.Ui("Chest", null, typeof(Image), typeof(Button)), "LsChest");
            ((RectTransform)go.transform).sizeDelta = new Vector2(160, 140);
            ChestItemLevelSelection chest = go.AddComponent<ChestItemLevelSelection>();
            Listeners.AddPersistent(go.GetComponent<Button>().onClick, chest.BtnClickOnChest);
            GameObject glow = Off(Rect("imgGlow", go.transform, 0, 0, 200, 200, typeof(Image)));
            GameObject img = Rect("imgChest", go.transform, 0, 0, 160, 140, typeof(Image));
            Sprite closed = Sprite("chestClosed", 160, 140);
            img.GetComponent<Image>().sprite = closed;
            Build.Set(chest, "_chestOpened", Sprite("chestOpened", 160, 160));
            Build.Set(chest, "_chestClosed", closed);
            Build.Set(chest, "_imageChest", img);
            Build.Set(chest, "_transformChest", img.transform);
            Build.Set(chest, "_transformGlow", glow.transform);
            return go;
        }

        // A coin or battery lying on the path: the avatar's trigger collects it.
        static GameObject RewardPickup(string name, string tag)
        {
            GameObject go = Tagged(Build.Ui(name, null, typeof(LevelSelectionRewardPickup)), tag);
            Trigger(go, 60, 60);
            Icon(go);
            return go;
        }

        // child 0 holds the icon and, as its child 1, the amount.
        static GameObject Icon(string name) => Icon(Build.Ui(name));

        static GameObject Icon(GameObject go)
        {
            GameObject pnl = Build.Ui("pnlReward", go.transform);
            Image("imgIcon", pnl.transform);
            Build.Text("txtAmount", pnl.transform);
            return go;
        }

        // One region band: child 0 holds the background tiles and, first, the divider with its reward.
        static GameObject RegionBackground()
        {
            GameObject go = Build.Ui("RegionBackground");
            GameObject items = Build.Ui("pnlItems", go.transform);
            GameObject divider = Tagged(Rect("RegionDivider", items.transform, 540, 0, 1080, 40), "UIRegionDivider");
            Trigger(divider, 1080, 40);
            LevelSelectionRegionDivider d = divider.AddComponent<LevelSelectionRegionDivider>();
            GameObject pnl = Rect("pnlReward", divider.transform, 0, 0, 120, 120);
            GameObject holder = Build.Ui("rewardHolder", pnl.transform);
            Build.Set(d, "_rewardHolder", holder);
            Build.Set(d, "_coinIconPrefab", Get(Map + "RegionRewardCoin"));
            Build.Set(d, "_batteryIconPrefab", Get(Map + "RegionRewardBattery"));
            return go;
        }

        static GameObject Tooltip()
        {
            GameObject go = Build.Ui("MechanicTooltip");
            NewMechanicTooltip t = go.AddComponent<NewMechanicTooltip>();
            Build.Set(t, "_mechanicIcon", Image("imgIcon", go.transform));
            Build.Set(t, "_descriptionText", Build.Text("txtDescription", go.transform));
            return go;
        }

        static GameObject FacebookFriend()
        {
            GameObject go = Build.Ui("facebookFriend");
            Build.Set(go.AddComponent<LevelSelectionFacebookFriendPanel>(), "_txtName", Build.Text("txtName", go.transform));
            return go;
        }

        // A reward card of the chest screen: child 0 the background with the amount, child 1 the icon.
        static GameObject RewardCard(string name)
        {
            GameObject go = Build.Ui(name);
            GameObject bg = Rect("imgBackground", go.transform, 0, -80, 100, 50, typeof(Image));
            Build.Text("txtAmount", bg.transform);
            Image("imgIcon", go.transform);
            return go;
        }

        // The bonus skin card: child 0 the equip button, 2 the skin id, 3 holds the base > socket > eye images.
        static GameObject SkinCard()
        {
            GameObject go = Build.Ui("RewardSkinCard");
            Build.Button("BtnEquipSkin", go.transform);
            Image("imgBackground", go.transform);
            Build.Text("txtSkinId", go.transform);
            GameObject holder = Build.Ui("pnlSkin", go.transform);
            Image b = Image("imgBase", holder.transform), s = Image("imgSocket", b.transform);
            Image("imgEye", s.transform);
            return go;
        }
    }

    // Stands in for the vertical layout group of the map's content (a layout pass that the stand-in UI does not
    // make): a new track is placed below the tracks that already hold level buttons.
    public class TrackLayout : MonoBehaviour
    {
        private void Awake()
        {
            // Unlike Unity's VerticalLayoutGroup, which re-arranges its children on every layout
            // rebuild, this offset is applied once, when the track wakes, and is never recomputed
            // if tracks are later removed or reordered. The count skips this track itself and any
            // track without a normal level button, so with two filled tracks already present the
            // new one moves down by 3400.
            int above = FindObjectsOfType<LevelSelectionPath>().Count(p => p.gameObject != gameObject && p.GetComponentInChildren<LevelSelectionNormalLevelButton>() != null);
            transform.position -= new Vector3(0f, 1700f * above, 0f);
        }
    }
}
