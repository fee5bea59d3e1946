/*
 * Keeps an orthographic camera's view scaled to the screen aspect ratio. A coroutine started in
 * Start recomputes the size once a second, so a window resize is picked up within about a second.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class AdjustCameraOrtoSize : MonoBehaviour {

    public float m_AspectRatioDefault;
    public float m_OrtoSizeDefault;
    private Camera m_Camera;

    // Use this for initialization
    void Start() {
        this.m_Camera = this.GetComponent<Camera>();

        this.StartCoroutine(this.TestAspectRoutine());
    }

    private IEnumerator TestAspectRoutine()
    {
        while( Application.isPlaying)
        {
            float aspect = (float)Screen.width / Screen.height;

            // A wider screen gives a smaller size. For example, default size 5 at default aspect
            // 1.5 on a 16:9 screen (about 1.78) gives 5 * 1.5 / 1.78, about 4.22.
            this.m_Camera.orthographicSize = this.m_OrtoSizeDefault * (this.m_AspectRatioDefault / aspect);

            yield return new WaitForSeconds(1.0f);
        }
    }
}
