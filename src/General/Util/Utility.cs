using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace General.Util
{
    /// <summary>
    /// Shared helpers: enum parsing, animation lengths, screen unit conversions, the list and
    /// dictionary formats that UserDataManager keeps in PlayerPrefs, and child lookups.
    /// </summary>
    public static class Utility
    {
        #region Constants

        /// <summary>
        /// Height of the reference resolution (1080x1920 portrait) that the UI is laid out in.
        /// </summary>
        private const float REFERENCE_HEIGHT = 1920f;

        private const float CENTIMETERS_PER_INCH = 2.54f;

        /// <summary>
        /// Used when the device reports no dpi (Screen.dpi is 0 then).
        /// </summary>
        private const float FALLBACK_DPI = 160f;

        private const char LIST_SEPARATOR = ';';
        private const char PAIR_SEPARATOR = ':';
        private const char ESCAPE = '\\';

        #endregion

        #region Enums

        /// <summary>
        /// Returns the member whose name is exactly the given text, e.g. a tag "Player" gives
        /// Tags.Player. Null, empty or unknown text (like "Untagged") gives the default value.
        /// </summary>
        public static T ParseEnum<T>(this string value, T defaultValue) where T : struct, Enum
        {
            if (string.IsNullOrEmpty(value) || !Enum.IsDefined(typeof(T), value))
            {
                return defaultValue;
            }

            return (T)Enum.Parse(typeof(T), value);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Length in seconds of the clip with this name in the animator's controller, or 0 when
        /// the controller has no such clip.
        /// </summary>
        public static float AnimationLength(this Animator animator, string clipName)
        {
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                return 0f;
            }

            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == clipName)
                {
                    return clip.length;
                }
            }

            Debug.LogWarning("Animation clip not found: " + clipName);
            return 0f;
        }

        #endregion

        #region Screen units

        public static float CentimetersToPixels(float centimeters)
        {
            return centimeters / CENTIMETERS_PER_INCH * GetDpi();
        }

        public static float PixelsToCentimeters(float pixels)
        {
            return pixels / GetDpi() * CENTIMETERS_PER_INCH;
        }

        /// <summary>
        /// Screen pixels to reference units: on a 960 px high screen, 100 pixels give 200.
        /// </summary>
        public static float ConvertToReferenceHeight(float pixels)
        {
            return pixels * REFERENCE_HEIGHT / Screen.height;
        }

        /// <summary>
        /// Reference units to screen pixels, the inverse of ConvertToReferenceHeight.
        /// </summary>
        public static float ConvertFromReferenceHeight(float referenceUnits)
        {
            return referenceUnits * Screen.height / REFERENCE_HEIGHT;
        }

        private static float GetDpi()
        {
            return Screen.dpi > 0f ? Screen.dpi : FALLBACK_DPI;
        }

        #endregion

        #region PlayerPrefs formats

        // Items are joined by ';'; a ';' or '\' inside an item is escaped with '\'. Dictionary
        // entries are "key:value", split at the last ':' since the value is an integer. For
        // example {"1-2": 3, "1-3": 1} is stored as "1-2:3;1-3:1". The empty string is an empty
        // list, so an empty item cannot be told apart from no item.

        public static string ConvertStringListToString(List<string> list)
        {
            if (list == null)
            {
                return string.Empty;
            }

            return string.Join(LIST_SEPARATOR.ToString(), list.Select(Escape));
        }

        public static List<string> ConvertStringToStringList(string value)
        {
            return SplitEscaped(value).Select(Unescape).ToList();
        }

        public static string ConvertIntListToString(List<int> list)
        {
            if (list == null)
            {
                return string.Empty;
            }

            return string.Join(LIST_SEPARATOR.ToString(), list.Select(i => i.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Parts that are not integers are skipped.
        /// </summary>
        public static List<int> ConvertStringToIntList(string value)
        {
            List<int> result = new List<int>();
            foreach (string part in SplitEscaped(value))
            {
                if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                {
                    result.Add(number);
                }
            }

            return result;
        }

        public static string ConvertIntDictionaryToString(Dictionary<string, int> dictionary)
        {
            if (dictionary == null)
            {
                return string.Empty;
            }

            return string.Join(LIST_SEPARATOR.ToString(),
                dictionary.Select(pair => Escape(pair.Key) + PAIR_SEPARATOR + pair.Value.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Entries without a ':' or with a value that is not an integer are skipped; a repeated
        /// key keeps its last value.
        /// </summary>
        public static Dictionary<string, int> ConvertStringToIntDictionary(string value)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            foreach (string entry in SplitEscaped(value))
            {
                int separatorIndex = entry.LastIndexOf(PAIR_SEPARATOR);
                if (separatorIndex < 0)
                {
                    continue;
                }

                if (int.TryParse(entry.Substring(separatorIndex + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                {
                    result[Unescape(entry.Substring(0, separatorIndex))] = number;
                }
            }

            return result;
        }

        private static string Escape(string item)
        {
            if (item == null)
            {
                return string.Empty;
            }

            return item.Replace(ESCAPE.ToString(), new string(ESCAPE, 2)).Replace(LIST_SEPARATOR.ToString(), ESCAPE.ToString() + LIST_SEPARATOR);
        }

        private static string Unescape(string item)
        {
            StringBuilder builder = new StringBuilder(item.Length);
            for (int i = 0; i < item.Length; i++)
            {
                // An escape takes the next character literally.
                if (item[i] == ESCAPE && i + 1 < item.Length)
                {
                    i++;
                }

                builder.Append(item[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Splits at the separators that are not escaped; the parts keep their escapes.
        /// </summary>
        private static List<string> SplitEscaped(string value)
        {
            List<string> parts = new List<string>();
            if (string.IsNullOrEmpty(value))
            {
                return parts;
            }

            int start = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == ESCAPE)
                {
                    i++;
                }
                else if (value[i] == LIST_SEPARATOR)
                {
                    parts.Add(value.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(value.Substring(start));
            return parts;
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Natural order: runs of digits compare by their number, so "2-2" comes before "2-10"
        /// and "Level2" before "Level10". Other text compares ordinally.
        /// </summary>
        public static IEnumerable<string> CustomSort(IEnumerable<string> list)
        {
            return list.OrderBy(s => s, Comparer<string>.Create(CompareNatural));
        }

        private static int CompareNatural(string a, string b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }

            // Splitting on a captured group keeps the digit runs, at the odd indexes.
            string[] partsA = Regex.Split(a, "([0-9]+)");
            string[] partsB = Regex.Split(b, "([0-9]+)");

            for (int i = 0; i < partsA.Length && i < partsB.Length; i++)
            {
                int result;
                if (i % 2 == 1)
                {
                    // Equal digit runs without leading zeros compare by length, then digit by digit.
                    string numberA = partsA[i].TrimStart('0');
                    string numberB = partsB[i].TrimStart('0');
                    result = numberA.Length != numberB.Length
                        ? numberA.Length.CompareTo(numberB.Length)
                        : string.CompareOrdinal(numberA, numberB);
                }
                else
                {
                    result = string.CompareOrdinal(partsA[i], partsB[i]);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            int lengthResult = partsA.Length.CompareTo(partsB.Length);
            return lengthResult != 0 ? lengthResult : string.CompareOrdinal(a, b);
        }

        #endregion

        #region Children

        /// <summary>
        /// First descendant with the name, searched depth first in sibling order, or null.
        /// </summary>
        public static GameObject GetChildWithName(string name, GameObject parent)
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                Transform child = parent.transform.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }

                GameObject found = GetChildWithName(name, child.gameObject);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// First direct child with the tag, or null. Grandchildren are not searched.
        /// </summary>
        public static GameObject GetChildObjectWithTag(string tag, GameObject parent)
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                if (parent.transform.GetChild(i).tag == tag)
                {
                    return parent.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// All direct children with the tag, in sibling order; empty when none match.
        /// </summary>
        public static List<GameObject> GetChildObjectsWithTag(string tag, GameObject parent)
        {
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                if (parent.transform.GetChild(i).tag == tag)
                {
                    children.Add(parent.transform.GetChild(i).gameObject);
                }
            }

            return children;
        }

        #endregion
    }
}
