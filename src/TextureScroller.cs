/*
 * Scrolls two shader float offsets by m_ScrollSpeed per second and wraps each one into the range
 * -1 to 1. For example, an x offset of 0.9 plus a 0.3 step reaches 1.2 and wraps to 0.2.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
    public string m_OffsetPropertyR;
    public string m_OffsetPropertyG;
    public Vector2 m_ScrollSpeed;

    private int propertyRId = 0;
    private int propertyGId = 0;

    public Material m_Material;

    private Vector2 offset = Vector2.zero;

    private void Awake()
    {
        // Ids are read once, in Awake, so the property names must be set before it runs.
        propertyRId = Shader.PropertyToID(m_OffsetPropertyR);
        propertyGId = Shader.PropertyToID(m_OffsetPropertyG);
    }

    void Update()
    {
        offset.x += m_ScrollSpeed.x * Time.deltaTime;
        offset.y += m_ScrollSpeed.y * Time.deltaTime;

        while (offset.x > 1) offset.x--;
        while (offset.y > 1) offset.y--;
        while (offset.x < -1) offset.x++;
        while (offset.y < -1) offset.y++;

        m_Material.SetFloat(propertyRId, offset.x);
        m_Material.SetFloat(propertyGId, offset.y);
    }
}
