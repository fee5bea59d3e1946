/*
 * Serializable pair of an icon and a text that shows an attribute bonus. Load enables both and
 * writes the modifier with a leading plus, and Hide disables them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SkillModifierHolder
{
    [SerializeField]
    protected Image m_AttributeIcon;
    [SerializeField]
    protected TextMeshProUGUI m_AttributeBonus;

    public void Load(Sprite icon, int modifier)
    {
        m_AttributeIcon.enabled = true;
        m_AttributeBonus.enabled = true;
        m_AttributeIcon.sprite = icon;
        m_AttributeBonus.text = "+" + modifier;
    }

    internal void Hide()
    {
        m_AttributeIcon.enabled = false;
        m_AttributeBonus.enabled = false;
    }
}
