namespace LevelEditor.Util.Extensions
{
    /// <summary>
    /// Mouse button indices as Input.GetMouseButton expects them.
    /// </summary>
    public enum MouseClick
    {
        LeftClick = 0,
        RightClick = 1
    }
}
