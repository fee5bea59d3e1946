/*
 * Writes m_Brigtness into the material's float property named by m_BrigtnessProperty every frame.
 * The name becomes an id once, in Start, so renaming the property later has no effect.
 */
namespace Revolution.Game
{
    using UnityEngine;

    class TileVFX : MonoBehaviour
    {
        public Material m_Material;
        public float m_Brigtness = 0;
        private int m_BrigtnessPropertyId = 0;

        public string m_BrigtnessProperty = string.Empty;

        private void Start()
        {
            this.m_BrigtnessPropertyId = Shader.PropertyToID(m_BrigtnessProperty);
        }

        private void Update()
        {
            m_Material.SetFloat(m_BrigtnessPropertyId, m_Brigtness);
        }
    }
}
