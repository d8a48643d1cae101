// Stand-in for the Unity engine's TextAnchor (outside code): where text is anchored to its position.
namespace UnityEngine
{
    public enum TextAnchor
    {
        LowerLeft
    }
}
