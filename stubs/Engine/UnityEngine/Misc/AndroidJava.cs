// Stand-in for the Unity engine's Android interop classes AndroidJavaObject and AndroidJavaClass (outside code):
// there is no Java VM off Android, so every call throws, as Unity's do on other platforms.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject()
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw NoJava();
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NoJava();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw NoJava();
        }

        internal static Exception NoJava()
        {
            return new NotSupportedException("There is no Java VM on this platform.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw NoJava();
        }
    }
}
