/*
 * Caches a tower's integer X/Z position and the first Renderer on it or its children. Setup must
 * run before these fields are read.
 */
namespace Revolution.Game.Map
{
    using UnityEngine;

    public class TowerRendererID : MonoBehaviour
    {
        internal Renderer m_Renderer { get; private set; }

        internal int PositionX;
        internal int PositionZ;

        internal void Setup()
        {
            // The int cast truncates toward zero, so 3.9 becomes 3.
            this.PositionX = (int)this.transform.position.x;
            this.PositionZ = (int)this.transform.position.z;

            this.m_Renderer = this.GetComponentInChildren<Renderer>();
        }
    }
}
