// Stand-in for the Unity engine's Resources and TextAsset (outside code): Load looks up the builders registered
// with EngineHost by path.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            return EngineHost.LoadResource(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)EngineHost.LoadResource(path, typeof(T));
        }

        // Like Unity, an array of the requested element type, assets and inactive objects included.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = EngineHost.FindLive(type, true).ToArray();
            Array result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }
}
