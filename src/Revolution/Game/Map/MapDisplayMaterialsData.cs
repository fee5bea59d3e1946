/*
 * An asset holding one material per DisplayType, read by that type's numeric value.
 */
using UnityEngine;

namespace Revolution.Game.Map
{
    public class MapDisplayMaterialsData : ScriptableObject
    {
        [EnumMatch(typeof(DisplayType))]
        public Material[] m_Materials;
    }
}
