// Stand-in for the Unity engine's legacy Animation component (outside code): no clip is sampled; Play only answers
// that it started. There is no UnityEngine.AnimationState, so no indexer: the game's Spine code uses that name for
// Spine's.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool Play()
        {
            return Play("");
        }

        public bool Play(string animation)
        {
            return true;
        }
    }
}
