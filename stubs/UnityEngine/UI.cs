// Stand-in for the Unity engine's UnityEngine.UI namespace (not the real engine): the callers import it but use none of its types.
namespace UnityEngine.UI
{
    internal static class Namespace { }
}
