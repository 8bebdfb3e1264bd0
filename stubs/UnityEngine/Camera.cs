// Stand-in for UnityEngine's Camera (orthographic screen/world conversions) and Screen (a portrait phone).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        private float? _aspect;

        // The first enabled camera of an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get => _aspect ?? Screen.width / (float)Screen.height;
            set => _aspect = value;
        }

        /// <summary>
        /// Always an orthographic mapping, where Unity uses a perspective projection for a
        /// perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (p.y / Screen.height * 2f - 1f) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// A fixed portrait 1080 x 1920 screen at 440 dpi, where Unity reports the device's display.
    /// </summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 440f;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
