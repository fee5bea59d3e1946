/*
 * Publishes cloud and ambient settings as global shader properties every frame, in edit mode as
 * well as play mode, so any shader reading those globals follows the inspector values. OnEnable
 * caches the property ids that Update then uses, so those ids are set before the first Update.
 */
using UnityEngine;
using Revolution;

[ExecuteInEditMode]
public class WeatherController : MonoBehaviour
{   
    public Color _CloudsColor;
    private int _CloudsColorId;
    public Texture _CloudsMask;
    private int _CloudsMaskId;
    public float _CloudsIntensity;
    public int _CloudsIntensityId;
    public float _CloudsMaskScale;
    public float _CloudsMaskWidth;
    public float _CloudsMaskHeight;
    public float _CloudsMaskOffsetU;
    public float _CloudsMaskOffsetV;
    public float _CloudsSharpness = 2f;
    private int _CloudsSharpnessId;
    public Color _AmbientCorrection;
    private int _AmbientCorrectionId;
    private int _CloudsTileOffsetId;
    private int _MaskOffsetId;

    private void OnEnable()
    {
        _CloudsColorId = Shader.PropertyToID("_CloudsColor");
        _CloudsMaskId = Shader.PropertyToID("_CloudsMask");
        _CloudsIntensityId = Shader.PropertyToID("_CloudsIntensity");
        _CloudsSharpnessId = Shader.PropertyToID("_CloudsSharpness");
        _AmbientCorrectionId = Shader.PropertyToID("_AmbientCorrection");
        _CloudsTileOffsetId = Shader.PropertyToID("_CloudsTileOffset");
        _MaskOffsetId = Shader.PropertyToID("_MaskOffset");
    }

    private void Update()
    {   
        Shader.SetGlobalColor(_CloudsColorId, _CloudsColor);
        Shader.SetGlobalTexture(_CloudsMaskId, _CloudsMask);
        Shader.SetGlobalFloat(_CloudsIntensityId, _CloudsIntensity);
        Shader.SetGlobalFloat(_CloudsSharpnessId, _CloudsSharpness);
        Shader.SetGlobalColor(_AmbientCorrectionId, _AmbientCorrection);
        
        // The tiling shrinks as the scale grows. Scale 0.25 with width 4 and height 2 gives (3,
        // 1.5) in xy, and scale 1 gives 0.
        float offset = 1f - _CloudsMaskScale;
        
        float time = Time.timeSinceLevelLoad;
        // In this vector, xy hold the scaled width and height, and zw grow with time since level
        // load at rates _CloudsMaskOffsetU and _CloudsMaskOffsetV.
        Shader.SetGlobalVector(_CloudsTileOffsetId, new Vector4(offset * _CloudsMaskWidth, offset * _CloudsMaskHeight, time * _CloudsMaskOffsetU, time * _CloudsMaskOffsetV));
        // A second offset that scrolls at fixed rates of 0.06 and 0.07 units per second on x and
        // y.
        Shader.SetGlobalVector(_MaskOffsetId, new Vector4(time * 0.06f, time * 0.07f, 0, 0));
    }
}
