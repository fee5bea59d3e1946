/*
 * Looks up modifier sprites by name from a ModifierSpriteArray asset. It builds a name-to-sprite
 * dictionary in Awake and rebuilds it on demand in Get.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game.ModifierLibrary
{
    public class ModifierSpriteLibrary : MonoBehaviour
    {
        [SerializeField]
        private ModifierSpriteArray m_ModifierItens;
        private Dictionary<string, Sprite> m_Dictionary;

        private void Awake()
        {
            Setup();
        }

        private void Setup()
        {
            m_Dictionary = new Dictionary<string, Sprite>();
            // Dictionary.Add throws if a name appears twice, so every name in the array must be
            // unique.
            for (int i = 0; i < m_ModifierItens.m_Array.Length; i++)
            {
                m_Dictionary.Add(
                    m_ModifierItens.m_Array[i].m_ModifierName, 
                    m_ModifierItens.m_Array[i].m_ModifierSprite
                );
                
            }
        }

        public Sprite Get(string modifierName)
        {
            // The dictionary is rebuilt if it was never built or if the array's length has changed
            // since it was built.
            if (m_Dictionary == null || m_Dictionary.Count != m_ModifierItens.m_Array.Length)
                Setup();

            Sprite sprite;
            // An unknown name logs an error and returns null, so callers must handle a missing
            // sprite.
            if (!m_Dictionary.TryGetValue(modifierName, out sprite))
            {
                Debug.LogError("Sprite not found >> " + modifierName);
            }

            return sprite;
        }
    }
}
