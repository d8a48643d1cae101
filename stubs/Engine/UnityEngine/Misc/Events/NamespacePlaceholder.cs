// Stand-in for the Unity engine's namespace UnityEngine.Events (outside code): src/ only imports it, so it holds one
// internal placeholder, enough for `using UnityEngine.Events;` to compile (a namespace exists only where a type is
// declared in it).
namespace UnityEngine.Events
{
    internal static class NamespacePlaceholder
    {
    }
}
