/*
 * ScriptableObject asset holding one act's settings: its number, held to 1 through 3 by the
 * Inspector slider, a deploy background sprite and two materials.
 */
using UnityEngine;

namespace Revolution.Game.Data
{

    public class ActData : ScriptableObject
    {
        [Tooltip("The act that this mission belongs to")]
        [Range(1, 3)]
        public int m_ActNumber = 1;

        [Tooltip("The Deploy Background")]
        public Sprite m_DeployBackgroundImage;

        public Material m_ActionTransitionMaterial;
        public Material m_ActionMaterial;
    }

}
