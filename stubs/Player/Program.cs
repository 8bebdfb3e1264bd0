// Player: the Unity host's start (scene and prefab registration, first scene) and the stdin command loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Boot.Start();
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Commands.Run(line);
            }
            if (!PlayerLoop.QuitRequested)
            {
                Commands.Run("quit");
            }
        }
    }

    public static class Boot
    {
        public static void RegisterAll()
        {
            Scenes.Register("LoadingScene", LoadingScene.Build);
            Scenes.Register("Game", GameScene.Build);
            Scenes.Register("LevelEditor", LevelEditorScene.Build);
            UiPrefabs.RegisterAll();
        }

        public static void Start()
        {
            RegisterAll();
            SceneManager.LoadScene("LoadingScene");
            PlayerLoop.Frame();
        }
    }

    // One command line as a user types it; each is followed by a second of frames so tweens and coroutines settle.
    public static class Commands
    {
        const float Settle = 1f;
        static readonly Vector2 Center = new Vector2(Screen.width / 2f, Screen.height / 2f);

        public static void Run(string line)
        {
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#"))
            {
                return;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (a[0].ToLowerInvariant())
                {
                    case "swipe":
                        Vector2 d = Direction(a[1]) * 300f;
                        Drag(Center - d / 2f, Center + d / 2f);
                        break;
                    case "tap":
                        Tap(string.Join(" ", a.Skip(1)));
                        break;
                    case "click":
                    case "rclick":
                        Vector2 p = new Vector2(F(a[1]), F(a[2]));
                        int button = MouseButton(a[0]);
                        Device.MousePosition = p;
                        Device.SetMouseButton(button, true);
                        PlayerLoop.Frame();
                        Device.SetMouseButton(button, false);
                        PlayerLoop.Frame();
                        break;
                    case "drag":
                    case "rdrag":
                        Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), MouseButton(a[0]));
                        break;
                    case "key":
                        Device.PressKey(Enum.Parse<KeyCode>(a[1], true));
                        PlayerLoop.Frame();
                        break;
                    case "hold":
                    case "release":
                        Device.HoldKey(Enum.Parse<KeyCode>(a[1], true), a[0].ToLowerInvariant() == "hold");
                        PlayerLoop.Frame();
                        break;
                    case "network":
                        Device.Online = OnOff(a[1]);
                        break;
                    case "type":
                        Widget<TMP_InputField>(a[1], f => { f.text = string.Join(" ", a.Skip(2)); f.onEndEdit.Invoke(f.text); });
                        break;
                    case "select":
                        Widget<TMP_Dropdown>(a[1], d => d.value = int.Parse(a[2]));
                        break;
                    case "toggle":
                        Widget<Toggle>(a[1], t => t.isOn = !t.isOn);
                        break;
                    case "pause":
                    case "resume":
                        PlayerLoop.SendApplicationMessage("OnApplicationPause", a[0] == "pause");
                        break;
                    case "notification":
                        Notification(a.Length > 1 ? int.Parse(a[1]) : 0);
                        break;
                    case "wait":
                        PlayerLoop.Run(F(a[1]));
                        return;
                    case "look":
                        Look();
                        LevelEditorScene.Look();
                        return;
                    case "quit":
                        PlayerLoop.SendApplicationMessage("OnApplicationQuit", true);
                        return;
                    default:
                        Console.WriteLine("unknown command: " + a[0]);
                        return;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line.Trim());
                return;
            }
            PlayerLoop.Run(Settle);
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        // The left button, or the right one for rclick and rdrag.
        static int MouseButton(string command) => command.StartsWith("r", StringComparison.OrdinalIgnoreCase) ? 1 : 0;

        static bool OnOff(string s)
        {
            switch (s.ToLowerInvariant())
            {
                case "on": return true;
                case "off": return false;
            }
            throw new ArgumentException(s);
        }

        static Vector2 Direction(string dir)
        {
            switch (dir.ToLowerInvariant())
            {
                case "up": return Vector2.up;
                case "down": return Vector2.down;
                case "left": return Vector2.left;
                case "right": return Vector2.right;
            }
            throw new ArgumentException(dir);
        }

        // Mouse down at from, moved over a few frames, released at to.
        static void Drag(Vector2 from, Vector2 to, int button = 0)
        {
            Device.MousePosition = from;
            Device.SetMouseButton(button, true);
            PlayerLoop.Frame();
            // A step every 20 pixels or so, so a long drag passes over every cell on its way.
            int steps = Math.Max(6, (int)((to - from).magnitude / 20f));
            for (int i = 1; i <= steps; i++)
            {
                Device.MousePosition = from + (to - from) * (i / (float)steps);
                PlayerLoop.Frame();
            }
            Device.SetMouseButton(button, false);
            PlayerLoop.Frame();
        }

        // The active widget of that object name: a field typed into, a dropdown option chosen, a toggle flipped.
        static void Widget<T>(string name, Action<T> use) where T : Component
        {
            T w = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy && string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase));
            if (w == null)
            {
                Console.WriteLine("no " + typeof(T).Name + " " + name);
                return;
            }
            try
            {
                use(w);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Lists the scheduled local notifications; with N, the app is opened from the Nth of them.
        static void Notification(int n)
        {
            var scheduled = VoxelBusters.NativePlugins.NotificationService.ScheduledNotifications;
            if (n < 1 || n > scheduled.Count)
            {
                for (int i = 0; i < scheduled.Count; i++)
                {
                    Console.WriteLine((i + 1) + ": " + scheduled[i].FireDate.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " " + scheduled[i].AlertBody);
                }
                return;
            }
            Console.WriteLine("opened from: " + scheduled[n - 1].AlertBody);
            VoxelBusters.NativePlugins.NotificationService.Launch(scheduled[n - 1]);
        }

        static void Tap(string name)
        {
            List<Button> tappable = Tappable();
            List<string> names = Names(tappable);
            int i = names.FindIndex(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
            {
                Console.WriteLine("no button " + name);
                return;
            }
            Button b = tappable[i];
            Console.WriteLine("tapped " + names[i]);
            // The finger lands on the button's centre (UI world units are screen pixels).
            Device.MousePosition = b.transform.position;
            try
            {
                // Unlike a real touch, which Unity's EventSystem delivers only to the topmost
                // raycast target under the pointer, the listeners are invoked directly, so a
                // button lying behind another graphic still responds; the mouse position set above
                // only matters to code that reads it.
                b.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The active, interactable buttons a finger can reach: those of the open pop-up, else all on screen.
        static List<Button> Tappable()
        {
            List<GameObject> popups = OpenPopups();
            IEnumerable<Button> all = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable && b.gameObject.activeInHierarchy);
            if (popups.Count > 0)
            {
                all = popups.SelectMany(p => p.GetComponentsInChildren<Button>()).Where(b => b.interactable);
            }
            return all.ToList();
        }

        // The names a user taps: a name that stands more than once gets #2, #3, ... after its first.
        static List<string> Names(List<Button> buttons)
        {
            List<string> names = new List<string>();
            foreach (Button b in buttons)
            {
                string name = NameOf(b);
                int seen = names.Count(x => x == name || x.StartsWith(name + "#"));
                names.Add(seen == 0 ? name : name + "#" + (seen + 1));
            }
            return names;
        }

        // Level map buttons are named by the level they start; the others by their object.
        static string NameOf(Button b)
        {
            LevelSelectionLevelButton level = b.GetComponent<LevelSelectionLevelButton>();
            if (level != null)
            {
                return level.BonusNr > 0 ? "Bonus" + level.LevelNr + "-" + level.BonusNr : "Level" + level.LevelNr;
            }
            ChestItemLevelSelection chest = b.GetComponent<ChestItemLevelSelection>();
            if (chest != null)
            {
                return "Chest" + chest.ChestId;
            }
            SkinPreview skin = b.GetComponent<SkinPreview>();
            if (skin != null)
            {
                return "Skin" + skin.Id;
            }
            return b.gameObject.name;
        }

        static List<GameObject> OpenPopups()
        {
            List<GameObject> open = new List<GameObject>();
            MenuManager menu = UnityEngine.Object.FindObjectOfType<MenuManager>();
            if (menu == null)
            {
                return open;
            }
            var popups = Inspector.Get<Dictionary<PopUpType, GameObject>>(menu, "_popUps");
            var promos = Inspector.Get<List<MenuManager.PromoPopData>>(menu, "_allPromoPopups");
            foreach (GameObject p in popups.Values.Concat(promos.Select(x => x.PromoGameObject)))
            {
                if (p != null && p.activeInHierarchy && !open.Contains(p))
                {
                    open.Add(p);
                }
            }
            return open;
        }

        // The active screen, the open pop-ups, the texts and buttons shown, and in a level the player's cell.
        static void Look()
        {
            MenuManager menu = UnityEngine.Object.FindObjectOfType<MenuManager>();
            if (menu == null)
            {
                Console.WriteLine("screen: (loading)");
                return;
            }
            ScreenInfo screen = menu.GetCurrentScreenInfo();
            List<GameObject> popups = OpenPopups();
            Console.WriteLine("screen: " + (screen == null ? "none" : screen.Type.ToString()) + (popups.Count > 0 ? "  popup: " + string.Join(", ", popups.Select(p => p.name)) : ""));
            List<GameObject> shown = new List<GameObject>();
            if (screen != null && screen.Screen.activeInHierarchy)
            {
                shown.Add(screen.Screen);
            }
            if (menu.TopBar != null && menu.TopBar.gameObject.activeInHierarchy)
            {
                shown.Add(menu.TopBar.gameObject);
            }
            shown.AddRange(popups);
            // The flying coins and amounts of a reward animation, while one plays.
            if (UiAnimations.instance != null)
            {
                shown.Add(UiAnimations.instance.gameObject);
            }
            IEnumerable<string> texts = shown.SelectMany(g => g.GetComponentsInChildren<TMP_Text>()).Select(t => (t.text ?? "").Trim()).Where(t => t.Length > 0);
            Console.WriteLine("texts: " + string.Join(" | ", texts));
            StringBuilder buttons = new StringBuilder();
            List<Button> tappable = Tappable();
            List<string> names = Names(tappable);
            for (int i = 0; i < tappable.Count; i++)
            {
                Button b = tappable[i];
                buttons.Append(buttons.Length > 0 ? " " : "").Append(names[i]);
                LevelSelectionLevelButton level = b.GetComponent<LevelSelectionLevelButton>();
                Image image = level != null ? Inspector.Get<Image>(level, "_buttonImage") : null;
                if (image != null && image.gameObject.activeInHierarchy && image.sprite != null)
                {
                    buttons.Append("[" + image.sprite.name + "]");
                }
            }
            Console.WriteLine("buttons: " + buttons);
            ActiveLevel active = MazeGame.Managers.Manager<LevelManager>.Instance.CurrentActiveLevel;
            if (screen != null && screen.Type == ScreenType.InGame && active != null && active.Properties.Player != null)
            {
                Console.WriteLine("level: " + active.LevelName + "  player: " + Cell(active));
            }
        }

        // Column,row of the floor the player stands on (the nearest floor of the level's grid).
        static string Cell(ActiveLevel level)
        {
            Vector3 pos = level.Properties.Player.transform.position;
            GameObject[,] floors = level.Properties.Floors;
            string best = "?";
            float bestDistance = float.MaxValue;
            for (int x = 0; x < floors.GetLength(0); x++)
            {
                for (int y = 0; y < floors.GetLength(1); y++)
                {
                    if (floors[x, y] != null)
                    {
                        float dist = Vector2.Distance(floors[x, y].transform.position, pos);
                        if (dist < bestDistance)
                        {
                            bestDistance = dist;
                            best = x + "," + y;
                        }
                    }
                }
            }
            return best;
        }
    }
}
