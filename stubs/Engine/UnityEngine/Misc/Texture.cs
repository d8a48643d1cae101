// Stand-in for the Unity engine's Texture and Texture2D (outside code): a name; no size or pixels are kept.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }
}
