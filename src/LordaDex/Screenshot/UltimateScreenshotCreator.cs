/*
 * Holds the version and credit text for a screenshot tool in public static strings. Nothing else
 * is defined here.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace LordaDex.Screenshot
{
    public class UltimateScreenshotCreator
    {
        public static string VERSION = "Ultimate Screenshot Creator v1.6.2";
        public static string AUTHOR = "(c)Jordan Sample - support@sample-studio.example";
    }
}
