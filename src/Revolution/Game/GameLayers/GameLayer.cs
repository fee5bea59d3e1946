/*
 * Maps up to 32 named layers, stored in order in a serialized array, to indices and bit masks,
 * where entry i owns bit 1 << i. GetMask turns names into a mask and GetLayers turns a mask back
 * into names. OnValidate keeps the array within the 32 bits an int mask can hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game.GameLayers
{
    public abstract class GameLayer : ScriptableObject
    {
        [SerializeField]
        protected string[] m_Layer = new string[0];
        private List<string> m_ChosenLayers = new List<string>(32);

        /// <summary>
        /// Returns the entries whose bits are set, reusing one list buffer: mask 5 (binary 101)
        /// yields entries 0 and 2, and the default ~0 yields every entry.
        /// </summary>
        public string[] GetLayers(int mask = ~0)
        {
            m_ChosenLayers.Clear();
            for (int i = 0; i < m_Layer.Length; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    m_ChosenLayers.Add(m_Layer[i]);
                }
            }
            return m_ChosenLayers.ToArray();
        }

        public int NameToLayer(string name)
        {
            int length = m_Layer.Length;

            for (int i = 0; i < length; ++i)
            {
                string currentName = m_Layer[i];

                if (currentName.Equals(name))
                {
                    return i;
                }
            }
            
            // -1 means no entry matched, and GetMask skips such names.
            return -1;
        }

        public string LayerToName(int layerIndex)
        {
            if (layerIndex >= 0 && layerIndex < m_Layer.Length)
            {
                return m_Layer[layerIndex];
            }
            else
            {
                return string.Empty;
            }
        }

        public int GetMask(params string[] layerNames)
        {
            int mask = 0;

            foreach(string name in layerNames)
            {
                int layer = NameToLayer(name);

                if (layer != -1)
                {
                    mask |= (1 << layer);
                }
            }

            return mask;
        }

        public int Size()
        {
            return m_Layer.Length;
        }

        protected void OnValidate()
        {
            // Cuts the array down to its first 32 entries, since bits past 31 do not fit in an int
            // mask.
            if (m_Layer.Length > 32)
            {
                string[] layerChanged = new string[32];
                Array.Copy(m_Layer, layerChanged, 32);
                m_Layer = layerChanged;
            }
        }
    }
}
