// Player: small helpers for the Game scene and the UI prefabs (UI geometry in screen pixels, placeholder art, blank widgets).
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        // A UI object at (x, y) from the parent's centre, of size w x h.
        public static GameObject Rect(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
        {
            GameObject go = B.Ui(name, parent, components);
            RectTransform rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(w, h);
            rt.anchoredPosition = new Vector2(x, y);
            return go;
        }

        // A UI object filling its parent, inset by the given edges.
        public static GameObject Stretch(string name, Transform parent, float left = 0, float bottom = 0, float right = 0, float top = 0)
        {
            GameObject go = B.Ui(name, parent);
            RectTransform rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = new Vector2(1f, 1f);
            rt.sizeDelta = new Vector2(-left - right, -bottom - top);
            rt.anchoredPosition = new Vector2((left - right) / 2f, (bottom - top) / 2f);
            return go;
        }

        public static Button Button(string name, Transform parent, float x, float y, UnityAction onClick, string label = null)
        {
            Button b = B.Button(name, parent, onClick);
            RectTransform rt = (RectTransform)b.transform;
            rt.sizeDelta = new Vector2(200, 100);
            rt.anchoredPosition = new Vector2(x, y);
            if (label != null)
            {
                B.Text("txt" + name, b.transform, label);
            }
            return b;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text = "")
        {
            TextMeshProUGUI t = B.Text(name, parent, text);
            ((RectTransform)t.transform).anchoredPosition = new Vector2(x, y);
            return t;
        }

        public static Image Image(string name, Transform parent, Sprite sprite = null)
        {
            Image i = B.Image(name, parent);
            i.sprite = sprite;
            return i;
        }

        // Placeholder art: a sprite with its own texture of w x h pixels.
        public static Sprite Sprite(string name, int w = 100, int h = 100)
        {
            // Unity's Sprite has no public constructor, and its texture and rect can only be read,
            // so a real sprite comes from Sprite.Create. This stub instead builds the placeholder
            // directly, with a named texture of w x h pixels and a rect that covers all of it.
            return new Sprite { name = name, texture = new Texture { name = name, width = w, height = h }, rect = new Rect(0, 0, w, h) };
        }

        public static Sprite[] Sprites(string name, int count, int w = 100, int h = 100)
        {
            Sprite[] s = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                s[i] = Sprite(name + i, w, h);
            }
            return s;
        }

        public static BoxCollider2D Trigger(GameObject go, float w, float h)
        {
            BoxCollider2D c = go.AddComponent<BoxCollider2D>();
            c.size = new Vector2(w, h);
            c.isTrigger = true;
            return c;
        }

        public static GameObject Tagged(GameObject go, string tag)
        {
            go.tag = tag;
            return go;
        }

        public static GameObject Off(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // ScreenBase.Initialize lifts a screen's pnlBoundaries above the banner: what the screen shows goes under it,
        // as built beside it (a full-screen background stays behind the banner).
        public static void Bound(MazeGame.UI.ScreenBase screen)
        {
            Transform bounds = screen.transform.Find("pnlBoundaries");
            foreach (Transform t in screen.transform)
            {
                if (t != bounds && !t.name.Contains("Background"))
                {
                    t.SetParent(bounds, false);
                }
            }
        }

        // Gives each serialized widget or art field that no link set a blank object of its type under the
        // component's object (Unity widget types only; game scripts stay unset), and empty arrays and lists.
        public static T Blanks<T>(T c) where T : Component
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
                    {
                        continue;
                    }
                    object v = f.GetValue(c);
                    if (v is UnityEngine.Object o ? o : v != null)
                    {
                        continue;
                    }
                    object blank = Blank(f.FieldType, f.Name.TrimStart('_'), c.transform);
                    if (blank != null)
                    {
                        f.SetValue(c, blank);
                    }
                }
            }
            return c;
        }

        static object Blank(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject))
            {
                return B.Ui(name, parent);
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return B.Ui(name, parent).transform;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Camera) && IsEngine(type))
            {
                return B.Ui(name, parent).AddComponent(type);
            }
            if (type == typeof(Sprite))
            {
                return Sprite(name);
            }
            if (type == typeof(Material) || type == typeof(AudioClip) || type == typeof(Texture))
            {
                // In Unity, none of Material, AudioClip or Texture has a public parameterless
                // constructor: a material takes a shader or another material, and a clip comes
                // from AudioClip.Create. So Activator.CreateInstance would throw there, while in
                // this stub it gives a named, empty asset.
                UnityEngine.Object a = (UnityEngine.Object)Activator.CreateInstance(type);
                a.name = name;
                return a;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        static bool IsEngine(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns == "TMPro" || ns == "I2.Loc";
        }
    }
}
