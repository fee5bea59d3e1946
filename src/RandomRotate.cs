/*
 * Adds a random rotation about one chosen axis to each listed transform and subtracts the same
 * offset from that transform's first child.
 */
using UnityEngine;

public class RandomRotate : MonoBehaviour
{
    public enum Axis
    {
        X,
        Y,
        Z
    }

    public Transform[] m_TransformsToRotate;
    public Axis m_AxisToRotate;
    public float m_MinRange;
    public float m_MaxRange = 360;

    public void RangeRotate()
    {
        foreach (var t in m_TransformsToRotate)
        {
            // r starts from this component's transform, not from t, so the two axes that are not
            // randomized carry this object's current angles into the sum.
            var r = transform.eulerAngles;
            switch (m_AxisToRotate)
            {
                case Axis.X:
                    r.x = Random.Range(m_MinRange, m_MaxRange);
                    break;
                case Axis.Y:
                    r.y = Random.Range(m_MinRange, m_MaxRange);
                    break;
                case Axis.Z:
                    r.z = Random.Range(m_MinRange, m_MaxRange);
                    break;
            }
            t.eulerAngles += r;
            // t must have at least one child, or GetChild throws and the remaining transforms are
            // skipped.
            t.GetChild(0).transform.eulerAngles -= r;
        }
    }
}
