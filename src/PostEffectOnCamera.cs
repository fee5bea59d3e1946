using UnityEngine;

[ExecuteInEditMode]
public class PostEffectOnCamera : MonoBehaviour
{
    public Material m_Material;

    /// <summary>
    /// Also runs outside play mode. The material receives the camera image as its source; without
    /// one the image is copied through unchanged.
    /// </summary>
    public void OnRenderImage(RenderTexture srcTex, RenderTexture outTex)
    {
        if(m_Material != null)
            Graphics.Blit(srcTex, outTex, m_Material);
        else
            Graphics.Blit(srcTex, outTex);
    }
}
