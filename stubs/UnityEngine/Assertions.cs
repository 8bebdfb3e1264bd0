// Stand-in for UnityEngine.Assertions: two scripts import the namespace and call nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
