/*
 * Writes an object as XML under Assets/Resources/TestLevels, in a folder named after the
 * filename's text before the first dash, creating that folder if needed; an existing file is
 * overwritten.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace LevelEditor.Core.Serializable
{
    public class SerializableBase
    {
        protected void Save(string filename, XmlSerializer serializer)
        {
            char dash = '-';
            // For 'Forest-02' the file is TestLevels/Forest/Forest-02.xml; a name with no dash
            // uses itself as the folder.
            var filenameSplit = filename.Split(dash);

            string path = $"Assets/Resources/TestLevels/{filenameSplit[0]}/{filename}.xml";

            if (!Directory.Exists($"Assets/Resources/TestLevels/{filenameSplit[0]}"))
                Directory.CreateDirectory($"Assets/Resources/TestLevels/{filenameSplit[0]}");

            Debug.Log(path);
            using (StreamWriter stream = new StreamWriter(path))
                serializer.Serialize(stream, this);
        }
    }
}
