// Player: the level editor's prefabs (Prefabs/LevelEditorPrefabs/...) built in code, with the components, children, tags, layers and colliders the editor code looks up.
using System;
using LevelEditor.Core.LevelObjects;
using TMPro;
using UnityEngine;
using UnityEngine.Host;
using B = Player.Build;
using EditorCursor = LevelEditor.UI.Cursor;

namespace Player
{
    public static class EditorPrefabs
    {
        public const string Folder = "Prefabs/LevelEditorPrefabs/";

        // Sizes are local: every object is scaled to the tile size. Floors (0.6), the elements on them (0.75) and
        // joints (0.2 x 0.8 on the cell edge) leave gaps: a point on a tile centre meets the floor, one on an edge
        // centre the joint, one 0.3-0.375 from a tile centre only the element there (for linking).
        public static void Register()
        {
            Add("FloorNormal", () => Tile("FloorNormal", 0.6f, "NormalFloor", "Floor"));
            Add("Joint", () => Wall("Joint", "Blockable"));
            Add("WallRotator", () => Wall("WallRotator", "Default"));
            Add("Cursor", Cursor);
            Add("Portal", Portal);
            Add("Key", Key);
            Add("Door", Door);
            Add("Spawn", Spawn);
            Add("NumberMechanic", Number);
            Add("PacmanDoor", PacmanDoor);
            Add("Spike", () =>
            {
                GameObject go = Tile("Spike");
                go.AddComponent<Animator>();
                return go;
            });
            Add("Turret", () => B.Go("Turret", null, typeof(SpriteRenderer)));
            Add("ButtonWall", () => Tile("ButtonWall", 0.3f));
            Add("Switch", () => Tile("Switch", 0.3f));
            foreach (string name in new[] { "Rotator", "Enemy", "Direction", "CurrencyPickUp", "BatteryPickUp", "WalkwayPickUp",
                "PressurePlateBox", "MoveBoxNormal", "StopTile", "PacmanKey", "EndFloor" })
            {
                Add(name, () => Tile(name));
            }
        }

        public static GameObject Load(string name)
        {
            return Resources.Load<GameObject>(Folder + name);
        }

        static void Add(string name, Func<GameObject> build)
        {
            Prefabs.Register(Folder + name, build);
        }

        static GameObject Tile(string name, float size = 0.75f, string tag = null, string layer = null)
        {
            GameObject go = B.Go(name, null, typeof(SpriteRenderer));
            go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
            if (tag != null)
            {
                go.tag = tag;
            }
            if (layer != null)
            {
                go.layer = LayerMask.NameToLayer(layer);
            }
            return go;
        }

        // A wall piece on a vertical cell edge (horizontal ones are rotated by the code), with the anchors
        // "Left" and "Right" that buttons, switches and turrets take.
        static GameObject Wall(string name, string layer)
        {
            GameObject go = B.Go(name, null, typeof(SpriteRenderer));
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.8f);
            go.layer = LayerMask.NameToLayer(layer);
            B.Go("Left", go.transform).transform.localPosition = new Vector3(-0.15f, 0f, 0f);
            B.Go("Right", go.transform).transform.localPosition = new Vector3(0.15f, 0f, 0f);
            return go;
        }

        // Paints the floors and joints its trigger overlaps.
        static GameObject Cursor()
        {
            GameObject go = B.Go("Cursor", null, typeof(SpriteRenderer), typeof(EditorCursor));
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.5f, 0.5f);
            box.isTrigger = true;
            return go;
        }

        // PortalSettings reads child 1 (renderer and animator) and the root's circle collider.
        static GameObject Portal()
        {
            GameObject go = B.Go("Portal", null, typeof(CircleCollider2D));
            B.Go("Ring", go.transform, typeof(SpriteRenderer));
            B.Go("Portal", go.transform, typeof(SpriteRenderer), typeof(Animator));
            return go;
        }

        static GameObject Key()
        {
            GameObject go = Tile("Key");
            B.Set(go.AddComponent<KeySettings>(), "_colors", Colors());
            B.Go("Led", B.Go("Key", go.transform).transform, typeof(SpriteRenderer));
            return go;
        }

        static GameObject Door()
        {
            GameObject go = B.Go("Door");
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.9f);
            B.Go("DoorSprite", go.transform, typeof(SpriteRenderer));
            B.Set(go.AddComponent<DoorSettings>(), "_colors", Colors());
            return go;
        }

        // The collider sits on a child tagged Player: removing it destroys the parent.
        static GameObject Spawn()
        {
            GameObject go = B.Go("Spawn", null, typeof(SpriteRenderer));
            GameObject player = B.Go("Player", go.transform);
            player.tag = "Player";
            player.AddComponent<BoxCollider2D>().size = new Vector2(0.75f, 0.75f);
            return go;
        }

        static GameObject Number()
        {
            GameObject go = Tile("NumberMechanic");
            B.Ui("Number", B.Go("Tile", go.transform).transform, typeof(TextMeshPro));
            go.AddComponent<NumberSettings>();
            return go;
        }

        static GameObject PacmanDoor()
        {
            GameObject go = B.Go("PacmanDoor");
            B.Ui("Number", go.transform, typeof(TextMeshPro));
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.75f, 0.75f);
            return go;
        }

        static Color[] Colors()
        {
            return new[] { Color.red, Color.green, new Color(0f, 0f, 1f, 1f), Color.yellow };
        }
    }
}
