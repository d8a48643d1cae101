// Stand-in for the Unity engine's LayerMask (outside code): NameToLayer over the layer names of the project's tag
// manager, Unity's built-in layers and the ones the game uses.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = BuildNames();

        static string[] BuildNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "LevelGeometry";
            names[9] = "Spider";
            names[10] = "DynamicGeometry";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(s_Names, layerName);
        }
    }
}
