/*
 * Five editor states numbered 0 to 4 with None at 5; default(State) is UsingToolset.
 */
namespace LevelEditor.Util.Extensions
{
    public enum State
    {
        UsingToolset = 0,
        SetPath = 1,
        SetLinkedObjects = 2,
        SetPortals = 3,
        SetProperties = 4,
        None = 5
    }
}
