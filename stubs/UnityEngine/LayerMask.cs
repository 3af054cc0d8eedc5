// Stand-in for UnityEngine's LayerMask (Unity engine), plain: a 32-bit layer mask and the project's
// layer names (Unity's built-in layers; the host adds the project's with SetLayerName).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>Stand-in extra: names a layer of the project's layer table (the host calls it).</summary>
        public static void SetLayerName(int layer, string layerName)
        {
            names[layer] = layerName;
        }

        /// <summary>The layer's index, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
        }

        /// <summary>The bits of the named layers; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
