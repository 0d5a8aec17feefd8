// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with a fixed table of layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "RemotePlayer", "Block", "BlockCreatorOverlap", "BuildQuad", "Ground", "Raft", "Item",
            "DropItem", "Obstruction", "ProjectileObstruction", "Entity", "", "", "", "",
            "", "", "", "", "", "", "", ""
        };

        public int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
