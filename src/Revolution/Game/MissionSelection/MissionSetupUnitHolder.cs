/*
 * Shows one unit preview sprite on this object's Image, or hides the Image when given null. Init
 * must run before Set because it caches that Image.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Revolution.Game.MissionSelection
{
    [RequireComponent(typeof(Image))]
    public class MissionSetupUnitHolder : MonoBehaviour
    {
        Image m_Image;
        public void Init()
        {
            m_Image = GetComponent<Image>();
        }

        public void Set(Sprite unitSprite)
        {
            if (unitSprite == null)
            {
                m_Image.enabled = false;
            }
            else
            {
                m_Image.sprite = unitSprite;
                m_Image.enabled = true;
            }
        }
    }
}
