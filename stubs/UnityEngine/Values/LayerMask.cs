// Stand-in for Unity's LayerMask (UnityEngine), with the layers the game names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly Dictionary<int, string> LayerNames = new Dictionary<int, string>
        {
            { 0, "Default" },
            { 1, "TransparentFX" },
            { 2, "Ignore Raycast" },
            { 4, "Water" },
            { 5, "UI" },
            { 8, "Projectile" },
            { 9, "Ground" },
            { 10, "Border" },
            { 11, "Character" },
        };

        [SerializeField] private int m_Mask;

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
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>
        /// Names come from this fixed table, not from the project's layer settings as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> pair in LayerNames)
            {
                if (pair.Value == layerName)
                {
                    return pair.Key;
                }
            }
            return -1;
        }
    }
}
