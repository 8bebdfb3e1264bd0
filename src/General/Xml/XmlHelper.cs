using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace General.Xml
{
    /// <summary>
    /// Reads values from the level XML that LevelExporter writes through XmlSerializer: most
    /// values are attributes, some (TId, WId, TF, TD, FR, BS, Ns) are child elements, and lists
    /// are an element holding one child per item.
    /// </summary>
    public static class XmlHelper
    {
        #region Values

        /// <summary>
        /// Text of the child element (isElement true) or the attribute (false) with that name.
        /// A missing value, or a null element, gives null, so optional values of older XML
        /// versions fall back to the callers' defaults.
        /// </summary>
        public static string RetrieveString(this XElement element, bool isElement, string name)
        {
            if (element == null)
            {
                return null;
            }

            if (isElement)
            {
                XElement child = element.Element(name);
                return child != null ? child.Value : null;
            }

            XAttribute attribute = element.Attribute(name);
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>
        /// Missing gives 0. Parsed with the invariant culture, as XmlSerializer writes it.
        /// </summary>
        public static float RetrieveFloat(this XElement element, bool isElement, string name)
        {
            string value = RetrieveString(element, isElement, name);
            if (string.IsNullOrEmpty(value))
            {
                return 0f;
            }

            return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Missing gives false. Takes "true"/"false" in any case, and "1" as true.
        /// </summary>
        public static bool RetrieveBoolean(this XElement element, bool isElement, string name)
        {
            string value = RetrieveString(element, isElement, name);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return bool.TryParse(value, out bool result) ? result : value.Trim() == "1";
        }

        /// <summary>
        /// Missing gives 0.
        /// </summary>
        public static int RetrieveInteger(this XElement element, bool isElement, string name)
        {
            string value = RetrieveString(element, isElement, name);
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }

            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Lists

        /// <summary>
        /// Texts of the item elements inside the child array element, e.g. an "R" element
        /// holding "Id" items a and b gives { "a", "b" }. Empty when the array is missing.
        /// </summary>
        public static string[] RetrieveArrayOfElements(XElement element, string arrayName, string itemName)
        {
            XElement array = element != null ? element.Element(arrayName) : null;
            if (array == null)
            {
                return new string[0];
            }

            return array.Elements(itemName).Select(item => item.Value).ToArray();
        }

        /// <summary>
        /// The child elements in document order.
        /// </summary>
        public static List<XElement> RetrieveListOfElements(XElement element)
        {
            return element.Elements().ToList();
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads a level saved by the editor. The part of the name before the first '-' is the
        /// folder, as SerializableBase saves it: "2-5" is read from Resources/TestLevels/2/2-5.
        /// </summary>
        public static XDocument TestLevelLoad(string fileName)
        {
            string path = $"TestLevels/{fileName.Split('-')[0]}/{fileName}";
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            if (textAsset == null)
            {
                throw new FileNotFoundException("Test level not found in Resources: " + path);
            }

            return XDocument.Parse(textAsset.text);
        }

        #endregion
    }
}
