// Stand-in for the namespace UnityEngine.U2D: the game imports it and uses none of its types.
namespace UnityEngine.U2D
{
    internal static class NamespaceAnchor
    {
    }
}
