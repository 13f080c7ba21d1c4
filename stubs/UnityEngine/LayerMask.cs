// Plain stand-in for the Unity engine: layers and layer masks.
namespace UnityEngine
{
    /// <summary>A bit mask of layers; the layer names are the ones the project uses.</summary>
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[8] = "Player";
            s_Names[9] = "Enemy";
            s_Names[10] = "PlayerBullets";
            s_Names[11] = "Touch";
        }

        int m_Mask;

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
