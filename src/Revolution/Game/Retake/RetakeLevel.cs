/*
 * Shows a retake level badge on the Image found at Start: levels 1 to 3 pick sprites 0 to 2. Any
 * other level deactivates the object, and a later valid level does not undo that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.Retake { 
    public class RetakeLevel:MonoBehaviour{
        public Image m_LevelImage;
        public Sprite[] m_LevelSprites;

        void Start()
        {
            m_LevelImage = GetComponent<Image>();
        }

        public void SetLevel(int level)
        {
            LoadReatkeLevelSprite(level);
        }

        private void LoadReatkeLevelSprite(int level)
        {
            if (level >= 1 && level<=3)
            {
                m_LevelImage.sprite = m_LevelSprites[level - 1];
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
