/*
 * Flips the action background horizontally according to which side the action starts from, and
 * swaps the material on the first renderer found under it.
 */
using UnityEngine;

namespace Revolution.Combat3D
{
    public class ActionCameraEffects : MonoBehaviour
    {
#pragma warning disable 649
        [SerializeField]
        private GameObject m_ActionBackground;
        [SerializeField]
        private GameObject m_ZoomEffect;
#pragma warning restore 649

        public void SetEffectsActive(bool originOnLeft)
        {
            if (originOnLeft)
            {
                m_ActionBackground.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            else
            {
                // A negative X scale mirrors the background. The other axes stay at 1, so its size
                // does not change.
                m_ActionBackground.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
        }

        public void SetActionMaterial(Material material)
        {
            Renderer r = m_ActionBackground.GetComponentInChildren<Renderer>();
            if (r)
            {
                // sharedMaterial assigns the given asset directly, with no per-renderer copy, so
                // later edits to that material show on every object that uses it.
                r.sharedMaterial = material;
            }
        }
    }
}
