// Stand-in for the Unity engine's LayerMask (outside code): the layer names of the project's tag manager, Unity's
// built-in layers and the ones the game uses, and a mask value that converts to and from int.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = BuildNames();

        int m_Mask;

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

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        }
    }
}
