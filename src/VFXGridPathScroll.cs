/*
 * Every frame, sets the global shader float _GridPathTime to the seconds elapsed since the level
 * loaded.
 */
using UnityEngine;

public class VFXGridPathScroll : MonoBehaviour
{
    int _GridPathTimeId;

    void OnEnable()
    {
        _GridPathTimeId = Shader.PropertyToID("_GridPathTime");
    }

    void Update()
    {
        Shader.SetGlobalFloat(_GridPathTimeId, Time.timeSinceLevelLoad);
    }
}
