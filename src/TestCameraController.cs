/*
 * Keeps only one camera object active: Start leaves the first one on, and ToggleCamera turns on
 * the one at the given index.
 */
using UnityEngine;

public class TestCameraController : MonoBehaviour
{
    public GameObject[] m_Cameras;

    void Start()
    {
        foreach (var c in m_Cameras)
        {
            if (c != m_Cameras[0])
                c.SetActive(false);
        }
    }

    public void ToggleCamera(int pos)
    {
        foreach (var c in m_Cameras)
        {
            // An out-of-range pos throws on the first pass, before any camera has changed.
            if (c != m_Cameras[pos])
            {
                c.SetActive(false);
            }
            else
            {
                c.SetActive(true);
            }
        }
    }
}
