// Stand-in for the namespace UnityEngine.SocialPlatforms: the game imports it and uses none of its types.
namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceAnchor
    {
    }
}
