/// <summary>
/// Keeps two level names in static fields, so they survive scene loads.
/// </summary>
public static class CrossSceneLevelData
{
    public static string LevelToEdit;
    public static string LevelToPlay;
}
