/*
 * Static device metrics: physical DPI read through Android's DisplayMetrics, inch sizes derived
 * from it, a size class based on pixel height, and a reachability check. The static constructor
 * sets dpi and Size on first use of the class, and nothing here changes them afterward. Width,
 * Height and Diagonal are recomputed from the current resolution on every read.
 */
using UnityEngine;

namespace MazeGame.Util.Device
{
    public static class DeviceInfo
    {
        public enum ScreenSize
        {
            SMALL,
            MEDIUM,
            LARGE
        }

        private static float dpi;

        public static float DPI
        {
            get { return dpi; }
        }

        public static ScreenSize Size { get; private set; }

        static DeviceInfo()
        {
            dpi = GetDPI();
            // Readings below 25 or above 1000 are replaced by 160.
            if (dpi < 25 || dpi > 1000)
                dpi = 160; //default fallback

            SetScreenSize();
        }

        public static void LogDeviceInfo()
        {
            Dbug.Log("Screen Width: " + Screen.width);
            Dbug.Log("Screen Height: " + Screen.height);
            Dbug.Log("DPI: " + DPI);
            Dbug.Log("Screen diag in inches: " + Diagonal);
        }

        public static float Width
        {
            get
            {
                Resolution res = Screen.currentResolution;
                // Pixel size divided by dpi gives inches. At 432 dpi, 1080x1920 gives 2.5 by about
                // 4.44, so Diagonal is about 5.10.
                return res.width / dpi;
            }
        }

        public static float Height
        {
            get
            {
                Resolution res = Screen.currentResolution;
                return res.height / dpi;
            }
        }

        public static float Diagonal
        {
            get
            {
                float x = Width;
                float y = Height;
                return Mathf.Sqrt(x * x + y * y);
            }
        }

        public static bool HasInternetConnection
        {
            get
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return false;
                }

                return true;
            }
        }

        private static float GetDPI()
        {
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
            
            activity.Call<AndroidJavaObject>("getWindowManager")
                .Call<AndroidJavaObject>("getDefaultDisplay")
                .Call("getMetrics", metrics);
            // Averages the horizontal and vertical DPI reported by the default display.
            return (metrics.Get<float>("xdpi") + metrics.Get<float>("ydpi")) * 0.5f;
        }

        private static void SetScreenSize()
        {
            // Uses Screen.height, not currentResolution. A height of 1280 gives MEDIUM and 1920
            // gives LARGE.
            if (Screen.height < 1025)
                Size = ScreenSize.SMALL;
            else if (Screen.height < 1900)
                Size = ScreenSize.MEDIUM;
            else
                Size = ScreenSize.LARGE;
        }
    }
}
