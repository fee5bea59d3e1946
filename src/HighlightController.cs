/*
 * Each frame, four float fields are pushed to global shader properties, so any shader that reads
 * those global names uses the values set here. In play mode the IDs cached in OnEnable are used,
 * and otherwise the string names are passed.
 */
using UnityEngine;

public class HighlightController : MonoBehaviour
{
    public float _HighlightIntensity;
    /// <summary>
    /// Stays 0 until OnEnable runs in play mode, so Update's ID branch depends on OnEnable having
    /// run first.
    /// </summary>
    int _HighlightIntensityID = 0;
    public float _HighlightBlend;
    int _HighlightBlendID = 0;
    public float _EdgeInner;
    int _EdgeInnerID = 0;
    public float _Edge2Inner;
    int _Edge2InnerID = 0;

    private void OnEnable()
    {
        if(Application.isPlaying)
        {
            _HighlightIntensityID = Shader.PropertyToID("_HighlightIntensity");
            _HighlightBlendID = Shader.PropertyToID("_HighlightBlend");
            _EdgeInnerID = Shader.PropertyToID("_EdgeInner");
            _Edge2InnerID = Shader.PropertyToID("_Edge2Inner");
        }
    }

    private void Update()
    {
        // IDs are only cached while playing, so outside play mode only the string overloads point
        // at the right names.
        if(Application.isPlaying)
        {
            Shader.SetGlobalFloat(_HighlightIntensityID, _HighlightIntensity);
            Shader.SetGlobalFloat(_HighlightBlendID, _HighlightBlend);
            Shader.SetGlobalFloat(_EdgeInnerID, _EdgeInner);
            Shader.SetGlobalFloat(_Edge2InnerID, _Edge2Inner);
        }
        else
        {
            Shader.SetGlobalFloat("_HighlightIntensity", _HighlightIntensity);
            Shader.SetGlobalFloat("_HighlightBlend", _HighlightBlend);
            Shader.SetGlobalFloat("_EdgeInner", _EdgeInner);
            Shader.SetGlobalFloat("_Edge2Inner", _Edge2Inner);
        }
    }
}
