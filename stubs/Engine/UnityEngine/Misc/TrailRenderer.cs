// Stand-in for the Unity engine's TrailRenderer (outside code): keeps its trail time; no trail is built or drawn
// (a negative time, which clears Unity's trail, is simply kept).
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
