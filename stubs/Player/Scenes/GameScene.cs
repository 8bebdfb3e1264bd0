// Player: the "Game" scene: cameras, event system, the Manager<T> objects, the level root and the UI canvas.
using MazeGame;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        public static void Build()
        {
            // Orthographic cameras whose world units are screen pixels, as CameraControl centres them.
            GameObject main = B.Go("Main Camera", null, typeof(Camera), typeof(CameraControl));
            main.tag = "MainCamera";
            main.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
            main.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -400f);
            GameObject uiCamera = B.Go("UI Camera", null, typeof(Camera));
            uiCamera.tag = "UICAMERA";
            uiCamera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
            uiCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            B.Go("EventSystem", null, typeof(EventSystem));

            // Managers, in the order their Awake needs the others.
            Transform m = B.Go("Managers").transform;
            Add<AppSettings>(m);
            Add<DebugManager>(m);
            RemoteSettings remote = Add<RemoteSettings>(m);
            B.Set(Add<AnalyticsHandler>(m), "remoteSettings", remote);
            Add<UserDataManager>(m);
            Add<PerformanceManager>(m);
            Add<IAPurchaseManager>(m);
            EconomyManager economy = Add<EconomyManager>(m);
            economy._itemData = new System.Collections.Generic.List<EconomyManager.IAPItemData>
            {
                Pack(ShopItemType.RoCoins, IAPurchaseManager.ConsumableProducts.coinpack_small, 1000, 0),
                Pack(ShopItemType.RoCoins, IAPurchaseManager.ConsumableProducts.coinpack_medium, 3000, 0),
                Pack(ShopItemType.RoCoins, IAPurchaseManager.ConsumableProducts.coinpack_large, 8000, 0),
                Pack(ShopItemType.Batteries, IAPurchaseManager.ConsumableProducts.batterypack_small, 0, 5),
                Pack(ShopItemType.Batteries, IAPurchaseManager.ConsumableProducts.batterypack_large, 0, 15),
                Pack(ShopItemType.Bundle, IAPurchaseManager.ConsumableProducts.bundle, 5000, 10)
            };
            AdvertisingManager ads = Add<AdvertisingManager>(m);
            B.Set(ads, "admobManager", ads.gameObject.AddComponent<AdmobManager>());
            Audio(Add<AudioManager>(m));
            Skins(Add<SkinManager>(m));
            B.Set(Add<WorldLevelDefinitionManager>(m), "_chanceToGetScenarioAInPercentage", 1.0);
            Add<StarManager>(m);
            Add<TutorialManager>(m);
            Add<ShareManager>(m);
            Add<PlayerSettingsManager>(m);
            Add<FacebookManager>(m);
            Add<FirebaseDatabaseManager>(m);
            Add<LocalNotificationManager>(m);
            BackgroundDefinitions backgrounds = Add<BackgroundDefinitions>(m);
            B.Set(backgrounds, "_backgroundSprites", Sprites("background", 10, 1080, 1920));
            B.Set(backgrounds, "_backgroundLevelSelectionMaterials", Materials("levelSelectionMaterial", 10));
            B.Set(backgrounds, "_backgroundLevelMaterials", Materials("levelMaterial", 10));
            B.Set(backgrounds, "_backgroundLevelColors", new Color32[0]);
            HintManager hints = Add<HintManager>(m);
            LayoutManager layout = Add<LayoutManager>(m);
            LevelManager levels = Add<LevelManager>(m);
            MenuManager menu = Add<MenuManager>(m);

            // The level is built under LevelTransform (cleared at each level), in world units (= screen pixels).
            GameObject level = B.Go("Level");
            B.Set(hints, "_hintBadgeParent", B.Go("HintBadges"));
            levels.LevelTransform = level.transform;
            levels.Background = Off(B.Go("Background", null, typeof(Background)));

            Canvas(menu, levels, layout, ads, main.GetComponent<CameraControl>());

            LevelBuilder builder = LevelPrefabs.Create(m, level.transform);
            B.Set(levels, "_levelBuilder", builder);
            B.Set(builder, "_hudBattery", _hudBattery);
        }

        static T Add<T>(Transform parent) where T : Component
        {
            return B.Go(typeof(T).Name, parent).AddComponent<T>();
        }

        static EconomyManager.IAPItemData Pack(ShopItemType type, IAPurchaseManager.ConsumableProducts product, int coins, int batteries)
        {
            return new EconomyManager.IAPItemData { itemType = type, consumableProduct = product, amountRocoin = coins, amountBatteries = batteries, spriteIcon = Sprite(product.ToString()) };
        }

        static Material[] Materials(string name, int count)
        {
            Material[] a = new Material[count];
            for (int i = 0; i < count; i++)
            {
                a[i] = new Material { name = name + i };
            }
            return a;
        }

        // Sound sources and placeholder clips (one per public clip field, named after it).
        static void Audio(AudioManager audio)
        {
            AudioSource[] sources = new AudioSource[4];
            for (int i = 0; i < sources.Length; i++)
            {
                sources[i] = B.Go("SfxSource" + i, audio.transform).AddComponent<AudioSource>();
            }
            B.Set(audio, "_sfxSources", sources);
            B.Set(audio, "_musicSource", B.Go("MusicSource", audio.transform).AddComponent<AudioSource>());
            Blanks(audio);
        }

        // The skin art: one placeholder sprite per name that Skins.json uses, in each resolution table.
        static void Skins(SkinManager skins)
        {
            var names = new System.Collections.Generic.List<Sprite>();
            TextAsset json = Resources.Load<TextAsset>("Skins/Skins");
            if (json != null)
            {
                var seen = new System.Collections.Generic.HashSet<string>();
                foreach (SkinData s in JsonUtility.FromJson<AllSkinData>(json.text).AllSkins)
                {
                    foreach (string n in new[] { s.Skin.BaseSprite, s.Skin.SocketSprite, s.Skin.EyeSprite, s.Skin.MouthSprite })
                    {
                        if (!string.IsNullOrEmpty(n) && seen.Add(n))
                        {
                            names.Add(Sprite(n, 120, 120));
                        }
                    }
                }
            }
            foreach (string table in new[] { "_skinSpritesHires", "_skinSpritesMidres", "_skinSpritesLores", "_skinSpritesSmall" })
            {
                B.Set(skins, table, new System.Collections.Generic.List<Sprite>(names));
            }
            Blanks(skins);
        }
    }
}
