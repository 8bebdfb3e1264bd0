// Player: the level editor's scene "LevelEditor" built in code (camera, managers, screens, tool bar, pop-ups), as the Unity scene holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using General.Extensions;
using LevelEditor.Core.LevelObjects;
using LevelEditor.Managers;
using LevelEditor.UI;
using LevelEditor.UI.Panels;
using LevelEditor.UI.PopUps;
using LevelEditor.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;
using B = Player.Build;
using Button = UnityEngine.UI.Button;

namespace Player
{
    public static partial class LevelEditorScene
    {
        // The level window in screen pixels: a square under the tool bar.
        static readonly Vector2 WindowMin = new Vector2(0f, 420f), WindowMax = new Vector2(1080f, 1500f);

        public static void Build()
        {
            EditorPrefabs.Register();

            Camera cam = B.Go("EditorCamera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.orthographicSize = Screen.height / 2f;
            cam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            B.Go("EditorEventSystem", null, typeof(EventSystem));

            // The window is placed through the camera that the editor code converts the mouse with (the game's
            // own camera when it is Camera.main), as a canvas in "screen space - camera" would be.
            Camera view = Camera.main ?? cam;
            Vector3 lo = view.ScreenToWorldPoint(WindowMin);
            Vector3 hi = view.ScreenToWorldPoint(WindowMax);
            RectTransform window = (RectTransform)B.Ui("LevelWindow").transform;
            window.position = new Vector3((lo.x + hi.x) / 2f, (lo.y + hi.y) / 2f, 0f);
            window.sizeDelta = new Vector2(hi.x - lo.x, hi.y - lo.y);
            B.Set(B.Go("LayoutManager").AddComponent<LayoutManager>(), "levelWindowTransform", window);

            SetResources(B.Go("ResourcesManager").AddComponent<ResourcesManager>());

            RectTransform canvas = (RectTransform)B.Ui("EditorCanvas", null, typeof(Canvas)).transform;
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            // Sized and centred by hand here; in Unity, a canvas in screen-space mode drives its
            // own RectTransform to the screen size and centre.
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

            PanelManager pm = B.Go("PanelManager").AddComponent<PanelManager>();
            LevelCreationManager lcm = B.Go("LevelCreationManager").AddComponent<LevelCreationManager>();
            lcm.LevelTransform = B.Go("Level").transform;
            lcm.Blockable = LayerMask.GetMask("Blockable");

            // Screens: only the main one is active when the scene opens.
            GameObject main = B.Ui("MainScreen", canvas);
            B.Button("BtnNewLevel", main.transform, () => pm.GoToScreen(ScreenType.NewScreen));
            B.Button("BtnImportLevel", main.transform, () => pm.GoToScreen(ScreenType.ImportScreen));
            B.Set(pm, "_mainScreen", main);
            B.Set(pm, "_newScreen", NewScreen(canvas, pm));
            B.Set(pm, "_importScreen", ImportScreen(canvas, pm));
            B.Set(pm, "_manualScreen", Hidden("ManualScreen", canvas));
            B.Set(pm, "_generationScreen", Hidden("GenerationScreen", canvas));

            GameObject editor = Hidden("EditorScreen", canvas);
            B.Set(pm, "_editorScreen", editor);
            lcm.LevelName = B.Text("LevelName", editor.transform);
            ToolBar(editor.transform);

            // Pop-ups, over the screens.
            ExportSettingsPopUp export = ExportPopup(canvas, pm);
            lcm.ExportSettings = export;
            B.Set(pm, "_exportSettingsPopup", export.gameObject);
            GameObject floorPopup = Hidden("FloorElementPopup", canvas);
            floorPopup.AddComponent<FloorElementSelectionPopUp>().FloorElementSelectionDropdown = Dropdown("DdFloorElement", floorPopup.transform,
                pm.SelectFloorPuzzleElement, "Spawn", "End", "Key", "Portal", "Direction", "Rotator", "Pick Up", "Spike", "Enemy", "Number",
                "Move Box", "Pressure Plate Box", "Stop Tile", "Battery", "Pacman Door", "Pacman Key", "None");
            B.Button("FloorPopupClose", floorPopup.transform, pm.HidePopup);
            B.Set(pm, "_floorPuzzleElementPopup", floorPopup);
            GameObject wallPopup = Hidden("WallElementPopup", canvas);
            wallPopup.AddComponent<WallElementSelectionPopUp>().WallElementSelectionDropdown = Dropdown("DdWallElement", wallPopup.transform,
                pm.SelectRiverPuzzleElement, "Switch", "Button", "Turret", "Door", "Rotator Wall", "None");
            B.Button("WallPopupClose", wallPopup.transform, pm.HidePopup);
            B.Set(pm, "_wallPuzzleElementPopup", wallPopup);
            B.Set(pm, "_hintPopup", Hidden("HintPopup", canvas));
            GameObject message = Hidden("MessagePopup", canvas);
            B.Set(pm, "_messageText", B.Text("MessageText", message.transform));
            B.Button("MessageClose", message.transform, pm.HidePopup);
            B.Set(pm, "_messagePopup", message);

            // The element panels, one at a time on the editor screen; the maze options panel holds export and menu.
            GameObject maze = Hidden("MazeOptions", editor.transform);
            B.Button("BtnSave", maze.transform, () => OpenExport(export, pm, false));
            B.Button("BtnSaveAs", maze.transform, () => OpenExport(export, pm, true));
            B.Button("BtnMenu", maze.transform, () => pm.GoToScreen(ScreenType.MainScreen));
            B.Set(pm, "_mazeOptions", maze);
            Panels(editor.transform, pm);
        }

        // What `look` prints of the open editor: screen, panel, pop-up and state; the shown fields and texts; the grid
        // from the top row down (floors . ~ b d, # none; walls - | where joints are rivers; element letters) and the elements by cell.
        public static void Look()
        {
            PanelManager pm = UnityEngine.Object.FindObjectOfType<PanelManager>();
            if (pm == null)
            {
                return;
            }
            LevelCreationManager lcm = Manager<LevelCreationManager>.Instance;
            Console.WriteLine($"editor: {pm.CurrentScreen}  panel: {pm.CurrentPanel}  popup: {pm.CurrentPopup}  state: {lcm.State}  tool: {lcm.ToolType} {lcm.TargetType}");
            List<string> shown = new List<string>();
            foreach (Component c in GameObject.Find("EditorCanvas").GetComponentsInChildren<Component>())
            {
                if (!c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (c is TMP_InputField f)
                {
                    shown.Add(f.name + "=" + f.text);
                }
                else if (c is TMP_Dropdown d)
                {
                    shown.Add(d.name + "=" + d.options[d.value].text);
                }
                else if (c is Toggle t && c.GetComponent<TargetTypeToggle>() == null)
                {
                    shown.Add(t.name + "=" + (t.isOn ? "on" : "off"));
                }
                else if (c is TMP_Text x && x.GetComponentInParent<TMP_InputField>() == null && x.GetComponentInParent<TMP_Dropdown>() == null && !string.IsNullOrEmpty(x.text))
                {
                    shown.Add(x.text.Trim());
                }
            }
            Console.WriteLine("editor texts: " + string.Join(" | ", shown));
            if (pm.CurrentScreen == ScreenType.EditorScreen && lcm.LevelTransform.childCount > 0)
            {
                Grid(lcm);
            }
        }

        static void Grid(LevelCreationManager lcm)
        {
            int columns = lcm.LevelSettings.Columns, rows = lcm.LevelSettings.Rows;
            char[,] map = new char[columns * 2 + 1, rows * 2 + 1];
            List<FloorSettings> floors = All<FloorSettings>(lcm);
            List<JointSettings> joints = All<JointSettings>(lcm);
            void PutJoint(JointSettings j, char c)
            {
                bool horizontal = j.Alignment == JointAlignment.Horizontal;
                map[j.Column * 2 + (horizontal ? 1 : 0), j.Row * 2 + (horizontal ? 0 : 1)] = c == '-' && !horizontal ? '|' : c;
            }
            floors.ForEach(f => map[f.Column * 2 + 1, f.Row * 2 + 1] = f.IsActive ? ".~b#d"[(int)f.Type] : '#');
            joints.ForEach(j => PutJoint(j, " -~=d "[(int)j.Type]));
            List<string> elements = new List<string>();
            foreach (Transform t in lcm.LevelTransform)
            {
                if (t.GetComponent<FloorSettings>() != null || t.GetComponent<JointSettings>() != null || floors.Count == 0)
                {
                    continue;
                }
                string tag = t.tag == "Player" ? "Spawn" : t.tag;
                Vector2 p = t.position;
                if (tag == "Door" || tag == "RotatorWall" || tag == "TurretWall" || tag == "ButtonWall" || tag == "WallSwitch")
                {
                    JointSettings j = joints.OrderBy(x => Vector2.Distance(x.transform.position, p)).First();
                    PutJoint(j, tag[0]);
                    elements.Add(tag + " " + j.Id);
                }
                else
                {
                    FloorSettings f = floors.OrderBy(x => Vector2.Distance(x.transform.position, p)).First();
                    map[f.Column * 2 + 1, f.Row * 2 + 1] = tag[0];
                    elements.Add(tag + " " + f.Id);
                }
            }
            for (int y = rows * 2; y >= 0; y--)
            {
                StringBuilder line = new StringBuilder("  ");
                for (int x = 0; x <= columns * 2; x++)
                {
                    line.Append(x % 2 == 0 && y % 2 == 0 ? '+' : map[x, y] == '\0' ? ' ' : map[x, y]);
                }
                Console.WriteLine(line);
            }
            Console.WriteLine("elements: " + string.Join(", ", elements));
        }

        static List<T> All<T>(LevelCreationManager lcm) where T : Component
        {
            return lcm.LevelTransform.Cast<Transform>().Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();
        }

        static void OpenExport(ExportSettingsPopUp export, PanelManager pm, bool newName)
        {
            export.HasNewName = newName;
            pm.ShowPopup(PopupType.ExportSettings);
        }

        static void SetResources(ResourcesManager res)
        {
            res.FloorNormalPrefab = EditorPrefabs.Load("FloorNormal");
            res.JointPrefab = EditorPrefabs.Load("Joint");
            res.WallRotatorPrefab = EditorPrefabs.Load("WallRotator");
            res.RotatorPrefab = EditorPrefabs.Load("Rotator");
            res.PortalPrefab = EditorPrefabs.Load("Portal");
            res.EnemyPrefab = EditorPrefabs.Load("Enemy");
            res.TurretPrefab = EditorPrefabs.Load("Turret");
            res.DirectionPrefab = EditorPrefabs.Load("Direction");
            res.SpikePrefab = EditorPrefabs.Load("Spike");
            res.KeyPrefab = EditorPrefabs.Load("Key");
            res.CurrencyPickUpPrefab = EditorPrefabs.Load("CurrencyPickUp");
            res.BatteryPickUpPrefab = EditorPrefabs.Load("BatteryPickUp");
            res.WalkwayPickUpPrefab = EditorPrefabs.Load("WalkwayPickUp");
            res.PressurePlateBox = EditorPrefabs.Load("PressurePlateBox");
            res.MoveBoxNormal = EditorPrefabs.Load("MoveBoxNormal");
            res.StopTilePrefab = EditorPrefabs.Load("StopTile");
            res.PacmanKeyPrefab = EditorPrefabs.Load("PacmanKey");
            res.PacmanDoorPrefab = EditorPrefabs.Load("PacmanDoor");
            res.CursorPrefab = EditorPrefabs.Load("Cursor");
            res.FloorNormal = Art("FloorNormal");
            res.FloorIce = Art("FloorIce");
            res.FloorBreakable = Art("FloorBreakable");
            res.FloorDrain = Art("FloorDrain");
            res.JointNormal = Art("JointNormal");
            res.JointIce = Art("JointIce");
            res.JointDrain = Art("JointDrain");
            res.BoxNormal = Art("BoxNormal");
            res.BoxExploding = Art("BoxExploding");
        }

        static Sprite Art(string name)
        {
            return new Sprite { name = name };
        }

        static GameObject NewScreen(Transform canvas, PanelManager pm)
        {
            GameObject go = Hidden("NewScreen", canvas);
            NewOptionsPanel panel = go.AddComponent<NewOptionsPanel>();
            B.Set(panel, "inpWorld", Field("NewWorld", go.transform));
            B.Set(panel, "inpLevel", Field("NewLevel", go.transform));
            B.Set(panel, "ColumnsInput", Field("NewColumns", go.transform));
            B.Set(panel, "RowsInput", Field("NewRows", go.transform));
            B.Button("NewCreate", go.transform, panel.Create);
            B.Button("NewBack", go.transform, () => pm.GoToScreen(ScreenType.MainScreen));
            return go;
        }

        static GameObject ImportScreen(Transform canvas, PanelManager pm)
        {
            GameObject go = Hidden("ImportScreen", canvas);
            ImportOptionsPanel panel = go.AddComponent<ImportOptionsPanel>();
            B.Set(panel, "NameInput", Field("ImportName", go.transform, panel.EnterFilename));
            B.Button("ImportLoad", go.transform, panel.Load);
            B.Button("ImportBack", go.transform, () => pm.GoToScreen(ScreenType.MainScreen));
            return go;
        }

        // Tools Q W E R T (Normal, Ice, Breakable, Drain, None) and targets A S D (Joints, FloorTiles, Both).
        static void ToolBar(Transform parent)
        {
            GameObject go = B.Ui("ToolBar", parent);
            ToolBarPanel bar = go.AddComponent<ToolBarPanel>();
            bar.toggleGroup = go.AddComponent<ToggleGroup>();
            bar.ButtonSelected = Color.green;
            bar.ButtonDeselected = Color.white;
            string[] targets = { "TargetJoints", "TargetFloors", "TargetBoth" };
            bar.TargetToggles = new TargetTypeToggle[targets.Length];
            for (int i = 0; i < targets.Length; i++)
            {
                Toggle toggle = B.Ui(targets[i], go.transform).AddComponent<Toggle>();
                toggle.group = bar.toggleGroup;
                TargetTypeToggle target = toggle.gameObject.AddComponent<TargetTypeToggle>();
                target.Target = (TargetType)i;
                target.GetToggle = toggle;
                Listeners.AddPersistent(toggle.onValueChanged, bar, "ActivateTargetToggle", target);
                bar.TargetToggles[i] = target;
            }
            string[] tools = { "ToolNormal", "ToolIce", "ToolBreakable", "ToolDrain", "ToolNone" };
            bar.TypeButtons = new ToolTypeButton[tools.Length];
            for (int i = 0; i < tools.Length; i++)
            {
                Button button = B.Button(tools[i], go.transform);
                ToolTypeButton tool = button.gameObject.AddComponent<ToolTypeButton>();
                tool.Type = (ToolType)i;
                tool.GetButton = button;
                Listeners.AddPersistent(button.onClick, bar, "ActivateTypeButton", tool);
                bar.TypeButtons[i] = tool;
            }
        }

        static ExportSettingsPopUp ExportPopup(Transform canvas, PanelManager pm)
        {
            GameObject go = Hidden("ExportPopup", canvas);
            ExportSettingsPopUp popup = go.AddComponent<ExportSettingsPopUp>();
            B.Set(popup, "_inpTotalMoves", Field("ExportTotalMoves", go.transform, popup.SetTotalMoves));
            B.Set(popup, "_inp3StarMoves", Field("Export3StarMoves", go.transform, popup.Set3StarMoves));
            B.Set(popup, "_inp2StarMoves", Field("Export2StarMoves", go.transform, popup.Set2StarMoves));
            GameObject optional = B.Ui("ExportNewNamePanel", go.transform);
            B.Set(popup, "_goOptionalInputPanel", optional);
            B.Set(popup, "_inpNewFilename", Field("ExportNewFilename", optional.transform, popup.SetNewFileName));
            B.Set(popup, "_inpDesigner", Dropdown("ExportDesigner", go.transform, popup.SetDesigner, Enum.GetNames(typeof(Designer))));
            B.Set(popup, "_inpFullScreen", Tick("ExportFullScreen", go.transform, true, v => popup.SetIsFullScreen()));
            popup.InputOverwriteFileOrInsert = Dropdown("ExportOverwriteOrInsert", go.transform, null, "Overwrite", "Insert");
            B.Button("ExportConfirm", go.transform, popup.Confirm);
            B.Button("ExportClose", go.transform, pm.HidePopup);
            return popup;
        }

        // Widgets, wired as the inspector wires them; input fields call their handler when editing ends.
        static GameObject Hidden(string name, Transform parent)
        {
            GameObject go = B.Ui(name, parent);
            go.SetActive(false);
            return go;
        }

        static TMP_InputField Field(string name, Transform parent, Action endEdit = null)
        {
            TMP_InputField field = B.Ui(name, parent).AddComponent<TMP_InputField>();
            field.textComponent = B.Text("Text", field.transform);
            if (endEdit != null)
            {
                Listeners.AddPersistent<string>(field.onEndEdit, text => endEdit());
            }
            return field;
        }

        static TMP_Dropdown Dropdown(string name, Transform parent, Action changed, params string[] options)
        {
            TMP_Dropdown dropdown = B.Ui(name, parent).AddComponent<TMP_Dropdown>();
            foreach (string option in options)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(option));
            }
            dropdown.captionText = B.Text("Label", dropdown.transform);
            if (changed != null)
            {
                Listeners.AddPersistent<int>(dropdown.onValueChanged, index => changed());
            }
            return dropdown;
        }

        static Toggle Tick(string name, Transform parent, bool isOn, UnityAction<bool> changed)
        {
            Toggle toggle = B.Ui(name, parent).AddComponent<Toggle>();
            // Writes the serialized m_IsOn field, as loading a scene does, so no onValueChanged
            // fires here; in Unity, assigning isOn would call the handler at once.
            B.Set(toggle, "m_IsOn", isOn);
            if (changed != null)
            {
                Listeners.AddPersistent(toggle.onValueChanged, changed);
            }
            return toggle;
        }

        // A button with a caption the panel rewrites (path, portals, link).
        static TextMeshProUGUI Captioned(string name, Transform parent, UnityAction onClick, string caption)
        {
            return B.Text("Label", B.Button(name, parent, onClick).transform, caption);
        }
    }
}
