// Player: helpers that build scene and prefab objects in code, as the Unity editor's scene files would hold them.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Player
{
    public static class Build
    {
        // A plain object under parent (world objects).
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        // A UI object (RectTransform) under parent.
        public static GameObject Ui(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        // Sets a serialized field by name, as the inspector does.
        public static T Set<T>(T target, string field, object value)
        {
            Inspector.Set(target, field, value);
            return target;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            TextMeshProUGUI t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Image>();
        }

        // A button whose OnClick runs onClick as a persistent (inspector) call: a method group on a component is re-pointed at the clone by Instantiate.
        public static Button Button(string name, Transform parent, UnityAction onClick = null)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            if (onClick != null)
            {
                Listeners.AddPersistent(b.onClick, onClick);
            }
            return b;
        }
    }
}
