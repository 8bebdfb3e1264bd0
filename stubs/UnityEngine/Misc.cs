// Stand-in for UnityEngine's QualitySettings and its Android bridge (AndroidJavaObject/Class), which here
// answers for the Java objects of the phone that Screen describes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public class AndroidJavaObject
    {
        private readonly string _className;
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            // Only the class name is kept and the arguments are ignored, so no Java object stands
            // behind this. Unity's constructor creates a Java instance and passes these arguments
            // to its constructor.
            _className = className;
        }

        public T Get<T>(string fieldName) => _fields.TryGetValue(fieldName, out object v) ? (T)Convert.ChangeType(v, typeof(T)) : default;
        public void Set<T>(string fieldName, T value) => _fields[fieldName] = value;

        public T GetStatic<T>(string fieldName)
        {
            if (_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            throw Unknown(fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (_className + "." + methodName)
            {
                case "android.app.Activity.getWindowManager":
                    return (T)(object)new AndroidJavaObject("android.view.WindowManager");
                case "android.view.WindowManager.getDefaultDisplay":
                    return (T)(object)new AndroidJavaObject("android.view.Display");
            }
            throw Unknown(methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            if (_className == "android.view.Display" && methodName == "getMetrics" && args.Length == 1 && args[0] is AndroidJavaObject metrics)
            {
                metrics.Set("widthPixels", Screen.width);
                metrics.Set("heightPixels", Screen.height);
                metrics.Set("xdpi", Screen.dpi);
                metrics.Set("ydpi", Screen.dpi);
                metrics.Set("density", Screen.dpi / 160f);
                metrics.Set("densityDpi", (int)Screen.dpi);
                return;
            }
            throw Unknown(methodName);
        }

        private Exception Unknown(string member) => new InvalidOperationException("AndroidJavaObject: no " + _className + "." + member + " on this device");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
