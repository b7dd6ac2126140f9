// Stand-in for UnityEngine.LayerMask (Unity engine math; Unity can't run here).
using System;

namespace UnityEngine
{
    // A bit mask of layers. Layer names come from a fixed table: Unity's built-in layers, and the
    // game's own layers at the numbers that its code uses directly (GunPart 8, Item 9, Workspace 10,
    // Priority 11, BlockRays 14; 16 is the unnamed layer of held objects).
    public struct LayerMask
    {
        static readonly string[] names = BuildNames();

        int m_Mask;

        static string[] BuildNames()
        {
            string[] table = new string[32];
            table[0] = "Default";
            table[1] = "TransparentFX";
            table[2] = "Ignore Raycast";
            table[4] = "Water";
            table[5] = "UI";
            table[8] = "GunPart";
            table[9] = "Item";
            table[10] = "Workspace";
            table[11] = "Priority";
            table[12] = "Player";
            table[13] = "PlayerIgnoreCollision";
            table[14] = "BlockRays";
            table[15] = "BlockShooting";
            table[17] = "temp_lock";
            return table;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != null && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
