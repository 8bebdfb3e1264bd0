// Stand-in for the namespace UnityEngine.Rendering: the game imports it and uses none of its types.
namespace UnityEngine.Rendering
{
    internal static class NamespaceAnchor
    {
    }
}
