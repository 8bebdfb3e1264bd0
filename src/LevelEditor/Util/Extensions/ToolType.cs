/*
 * Four tool types, 0 to 3, then None at 4; the trailing comma after None is allowed in C# and adds
 * no member.
 */
namespace LevelEditor.Util.Extensions
{
    public enum ToolType
    {
        Normal = 0,
        Ice = 1,
        Breakable = 2,
        Drain = 3,
        None = 4,
    }
}
