using System;

/// <summary>
/// A Facebook user (the player or a friend playing the game) with the progress that the
/// database reports for them. Cached per friend by FacebookManager through BinaryFormatter, so
/// every field must stay serializable.
/// </summary>
[Serializable]
public class FacebookPerson
{
    public string Name { get; private set; }
    public string Id { get; private set; }

    /// <summary>
    /// Highest unlocked level; 0 until the database reported it.
    /// </summary>
    public int LevelNr { get; set; }
    public int Stars { get; set; }
    public string SkinName { get; set; }

    public FacebookPerson(string name, string id)
    {
        Name = name;
        Id = id;
    }
}
