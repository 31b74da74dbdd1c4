// Stand-in for Unity's LayerMask.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layer names; the project's own layers are named by the host (SetLayerName).
        static readonly string[] s_Names = CreateNames();

        static string[] CreateNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
                names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            for (int i = 0; i < s_Names.Length; i++)
                if (s_Names[i] == layerName)
                    return i;
            return -1;
        }

        // "" for an unnamed or out-of-range layer.
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_Names.Length)
                return "";
            return s_Names[layer];
        }

        // Not Unity API: the host names the project's layers (Unity's tag manager does that in the editor).
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer >= s_Names.Length)
                throw new ArgumentOutOfRangeException("layer", "Layer numbers go from 0 to 31.");
            s_Names[layer] = layerName ?? "";
        }
    }
}
