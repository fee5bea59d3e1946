/*
 * Asset that holds an inspector-set array of Consideration assets; it has no logic of its own.
 */
using UnityEngine;

namespace Revolution.Game.AI
{
    public class ConsiderationController : ScriptableObject
    {
        public Consideration[] m_Considerations;
        
        private void Reset()
        {
            
        }
    }
}
