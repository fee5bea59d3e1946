/*
 * Stretches a flat grid mesh from a start transform toward an end transform, turns it about that
 * axis toward a camera, and tints it from a gradient while an effect runs. Play stores both
 * endpoints, rebuilds the mesh with GenerateBillboardMesh, applies rate 0 through ResetEffect and
 * starts the CallVFX coroutine. Each pass of CallVFX advances the elapsed time and hands the
 * resulting rate to SetBillboardRate, which sets vertex colors and then placement. The mesh must
 * exist before colors are set, because SetBillboardColor sizes its color array from
 * m_VerticesLength, which is cached during generation. Pause only clears m_IsPlaying, while Stop
 * ends the coroutine and returns to rate 0; the component also runs in edit mode.
 */
using Coroutine = UnityEngine.Coroutine;
using System.Collections;
using UnityEngine;

// Necessary components in order to execute the billboard effect.

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[AddComponentMenu("TortaRia/Billboard VFX")]
[ExecuteInEditMode]
public class BillboardVFX : MonoBehaviour
{
    #region Public Fields

    /// <summary>
    /// Base of the billboard: SetPosition places the object here, and the mesh rows grow from it
    /// toward the end transform.
    /// </summary>
    [SerializeField]
    Transform m_StartTransform = null;

    public Transform StartTransform { get { return m_StartTransform; }
                                      set { m_StartTransform = value; } }

    /// <summary>
    /// Added to the world position after the object is placed on the start transform; the
    /// camera-facing direction is still measured from the start transform itself.
    /// </summary>
    public Vector3 m_StartOffset;

    [SerializeField]
    Transform m_EndTransform = null;

    public Transform EndTransform { get { return m_EndTransform; }
                                     set { m_EndTransform = value; } }

    /// <summary>
    /// Total width across the local X axis, centred on the object's pivot.
    /// </summary>
    [SerializeField]
    float m_Width = 10f;

    public float Width { get { return m_Width; }
                         set { m_Width = value; } }

    /// <summary>
    /// Overwritten by GenerateBillboardMesh with the distance between the two transforms, so a
    /// value set here only lasts until the next rebuild.
    /// </summary>
    [SerializeField]
    float m_Height = 10f;

    public float Height { get { return m_Height; }
                          set { m_Height = value; } }

    /// <summary>
    /// Number of cells along x and y. The vertex and triangle counts use the truncated integer
    /// parts, while the UVs divide by the raw floats; tiling (2,3) gives 3*4 = 12 vertices and
    /// 6*2*3 = 36 triangle indices.
    /// </summary>
    [SerializeField]
    Vector2 m_Tiling = new Vector2(1f, 1f);

    public Vector2 Tiling { get { return m_Tiling; }
                            set { m_Tiling = value; } }

    /// <summary>
    /// Duration in seconds; CallVFX divides the elapsed time by it to get the rate passed to the
    /// gradient.
    /// </summary>
    [SerializeField]
    float m_EffectTime;

    public float EffectTime { get { return m_EffectTime; }
                              set { m_EffectTime = value; } }

    [SerializeField, Range(0,1)]
    float m_EffectPreview;

    public float EffectPreview { get { return m_EffectPreview; }
                                 set { m_EffectPreview = value; } }

    /// <summary>
    /// Sampled at the effect rate, where 0 is the start and 1 is the full duration, to get the
    /// single color applied to every vertex.
    /// </summary>
    [SerializeField]
    Gradient m_GradientColor = null;

    public Gradient GradientColor { get { return m_GradientColor; }
                                    set { m_GradientColor = value; } }

    [SerializeField]
    MeshFilter m_MeshFilter;

    [SerializeField]
    MeshRenderer m_MeshRenderer;

    #endregion


    #region Private Fields

    /// <summary>
    /// Vertex count cached by GenerateBillboardMesh so that SetBillboardColor can build a color
    /// array of exactly that length.
    /// </summary>
    [SerializeField]
    int m_VerticesLength;

    /// <summary>
    /// Fallback camera for SetBillboardRate when no camera argument is given.
    /// </summary>
    [SerializeField]
    Camera m_Camera;

    public Camera Camera { get { return m_Camera; }
                           set { m_Camera = value; } }

    /// <summary>
    /// Seconds into the current run; set back to 0 by ResetEffect.
    /// </summary>
    float m_ElapsedTime = 0f;

    /// <summary>
    /// Created once and then reused, so each rebuild refills the same Mesh object.
    /// </summary>
    Mesh m_Mesh = null;

    /// <summary>
    /// Handle of the running CallVFX, or null when none is running; Pause and Stop do nothing while
    /// it is null.
    /// </summary>
    Coroutine m_EffectCoroutine = null;

    bool m_IsPlaying = false;

    public bool IsPlaying { get { return m_IsPlaying; }
                            set { m_IsPlaying = value; } }
    #endregion

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor; it caches the two
	/// components the RequireComponent attribute guarantees.
	/// </summary>
	private void Reset()
	{
		m_MeshFilter = GetComponent<MeshFilter>();
		m_MeshRenderer = GetComponent<MeshRenderer>();
	}

    /// <summary>
    /// Runs on every enable and replaces any camera assigned earlier through the Camera property
    /// with Camera.main, which may be null.
    /// </summary>
    void OnEnable()
    {
        m_Camera = Camera.main;
    }

    //-----------------------------------------------------------------------------------------------------------
    public void GenerateBillboardMesh()
    {
        float offset = -m_Width / 2;
        // Needs both transforms to be set. Making the height equal to the endpoint distance puts
        // the top row on the end transform once SetPosition points local up along the axis.
        m_Height = Vector3.Distance(m_StartTransform.position, m_EndTransform.position);

        float widthDivision = m_Width / m_Tiling.x;
        float heightDivision = m_Height / m_Tiling.y;

        // One vertex per grid corner, stored row by row: (columns+1) * (rows+1).
        Vector3[] vertices = new Vector3[((int)m_Tiling.x + 1) * ((int)m_Tiling.y + 1)];
        Vector2[] uvs = new Vector2[vertices.Length];

        m_VerticesLength = vertices.Length;

        for (int j = 0; j < (int)m_Tiling.y + 1; ++j)
        {
            // Index of the first vertex of row j.
            int offsetY = ((int)m_Tiling.x + 1) * j;

            for (int i = offsetY, x = 0; i < offsetY + (int)m_Tiling.x + 1; ++i, ++x)
            {
                // The X coordinate is -(offset + x*widthDivision), so the columns run from
                // +width/2 down to -width/2; with width 10 and tiling x 2, columns 0, 1 and 2 sit
                // at x = 5, 0 and -5.
                vertices[i] = j * heightDivision * Vector3.up - (offset + x * widthDivision) * Vector3.right;
                // UVs span 0 to 1 across the grid, with u rising with the column and v rising with
                // the row.
                uvs[i] = new Vector2(x / m_Tiling.x, j / m_Tiling.y);
            }
        }

        int offsetX = (int)m_Tiling.x;

        // Six indices per cell, for two triangles.
        int[] triangles = new int[6 * (int)m_Tiling.x * (int)m_Tiling.y];
        for (int j = 0, i = 0; j < (int)m_Tiling.y; ++j)
        {
            int aux = ((int)m_Tiling.x + 1) * j;
            // aux is the first vertex of row j and aux2 is the first vertex of row j+1, so each
            // cell joins two neighbouring rows.
            int aux2 = ((int)m_Tiling.x + 1) * (j + 1);
            for (int e = 0; e < offsetX; ++e, i += 6)
            {
                // Triangle A
                triangles[i] = aux + e;
                // With tiling (1,1), vertices 0 and 1 form the bottom row and 2 and 3 the top row,
                // giving triangles (0,2,3) and (0,3,1).
                triangles[i + 1] = aux2 + e;
                triangles[i + 2] = aux2 + e + 1;

                // Triangle B
                triangles[i + 3] = aux + e;
                triangles[i + 4] = aux2 + e + 1;
                triangles[i + 5] = aux + e + 1;
            }
        }

        // The mesh of an earlier call is cleared and filled again rather than left behind.
        if (m_Mesh == null)
            m_Mesh = new Mesh();

        Mesh mesh;
        // Assigning to sharedMesh puts the reused mesh on the filter; later color writes go
        // through sharedMesh to this same object.
        mesh = m_MeshFilter.sharedMesh = m_Mesh;
        mesh.name = gameObject.name;
        // Clearing first means that triangle indices from an earlier, larger grid never point past
        // the new vertex array while the arrays are being replaced.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        // Runs after the triangles are set, because normals are computed from them.
        mesh.RecalculateNormals();
    }

    //-----------------------------------------------------------------------------------------------------------
    public void SetBillboardRate(float rate, Camera camera = null)
    {
        // The camera is taken from the argument, then from m_Camera; with neither, the call logs
        // an error and changes nothing.
        if (camera == null)
        {
            if (m_Camera == null)
            {
                Debug.LogErrorFormat("No camera setted or found for billboard.");
                return;
            }
            camera = m_Camera;
        }

        Gradient _gradient = m_GradientColor;
        Color _color = _gradient.Evaluate(rate);
        // Color is applied before placement; both happen on every call.
        SetBillboardColor(_color);
        SetPosition(camera);
    }

    //-----------------------------------------------------------------------------------------------------------
    // Accept normalized color (0~1).
    void SetBillboardColor(Color color)
    {
        // Returns early until a mesh has been generated.
        if (m_MeshFilter.sharedMesh == null)
            return;

        // Every vertex gets the same color, so the whole billboard is tinted uniformly.
        Color[] colors = new Color[m_VerticesLength];
        for (int i = 0; i < colors.Length; ++i)
        {
            colors[i] = color;
        }

        m_MeshFilter.sharedMesh.colors = colors;

        if(m_StartTransform != null && m_EndTransform != null)
        {
            // These values go to the shared material, so every renderer using that material
            // receives this billboard's start position and length.
            m_MeshRenderer.sharedMaterial.SetVector("_StartPosition", m_StartTransform.position);
            float _distance = Vector3.Distance(m_StartTransform.position, m_EndTransform.position);
            m_MeshRenderer.sharedMaterial.SetFloat("_MaxDistance", _distance);
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    void SetPosition(Camera camera)
    {
        if (m_EndTransform == null || m_StartTransform == null)
            return;

        transform.position = m_StartTransform.position;
        transform.position += m_StartOffset;

        // We face the vector between both Start and End transforms
        Vector3 _vectorTarget = (m_EndTransform.position - m_StartTransform.position).normalized;
        // Points local up along the start-to-end direction, which matches the mesh rows built
        // along Vector3.up.
        transform.up = _vectorTarget;

        // We project the vector between our billboard and the camera
        // onto the local axis to face the right or left part of the billboard
        // correctly to the camera.
        Vector3 target = camera.transform.position - m_StartTransform.position;
        // The camera vector is split into its parts along the local right and forward axes,
        // dropping the part along the axis. Scaling both by the same magnitude does not change the
        // direction after normalisation.
        Vector3 right = target.magnitude * Vector3.Dot(target, transform.right) * transform.right;
        Vector3 forward = target.magnitude * Vector3.Dot(target, transform.forward) * transform.forward;

        // And then we normalize this vector and we set this vector as the forward
        // and the vector _vectorTarget as the up to our local space.
        Vector3 normalized = (right + forward).normalized;
        // Forward faces the camera within the plane across the axis, while up stays on the axis,
        // so the billboard only spins about its own length.
        transform.rotation = Quaternion.LookRotation(normalized, _vectorTarget);
    }

    //-----------------------------------------------------------------------------------------------------------
    void ResetEffect()
    {
        // Clears the handle and time, then shows the rate-0 look: the gradient's start color, with
        // the billboard placed on the start transform.
        m_EffectCoroutine = null;
        m_ElapsedTime = 0f;
        SetBillboardRate(0f);
    }

    //-----------------------------------------------------------------------------------------------------------
    public void Play(Transform start, Transform end, bool loop = false)
    {
        // Stops a previous run so that only one CallVFX drives the billboard.
        if (m_EffectCoroutine != null)
            StopCoroutine(m_EffectCoroutine);

        m_StartTransform = start;
        m_EndTransform = end;

        m_IsPlaying = true;

        // Fetches the components here if Reset never cached them, for example when the component
        // was added at runtime.
        if (m_MeshFilter == null)
            m_MeshFilter = GetComponent<MeshFilter>();

        if (m_MeshRenderer == null)
            m_MeshRenderer = GetComponent<MeshRenderer>();

        // The mesh must be built before ResetEffect, because its color step needs the mesh and
        // m_VerticesLength.
        GenerateBillboardMesh();
        ResetEffect();

        m_EffectCoroutine = StartCoroutine(CallVFX(loop));
    }

    //-----------------------------------------------------------------------------------------------------------
    public void Pause()
    {
        // Only the flag changes: CallVFX holds the elapsed time until IsPlaying is set again.
        if (m_EffectCoroutine != null)
        {
            m_IsPlaying = false;
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    public void Stop()
    {
        if (m_EffectCoroutine != null)
        {
            // Returns the billboard to its rate-0 look before the handle and flag are cleared.
            StopCoroutine(m_EffectCoroutine);
            ResetEffect();
            m_EffectCoroutine = null;
            m_IsPlaying = false;
        }
    }

    //-----------------------------------------------------------------------------------------------------------
    bool IsTransformValid(Transform transform)
    {
        // A destroyed Unity object also compares equal to null here, so it counts as invalid.
        if (transform == null)
            return false;

        // Checks only the object's own active flag, so an active child under an inactive parent
        // still counts as valid.
        return transform.gameObject.activeSelf;
    }

    //-----------------------------------------------------------------------------------------------------------
    IEnumerator CallVFX(bool loop = false)
    {
        while (true)
        {
            // Read once per pass; the elapsed time grows by this value only.
            float _deltaTime = Time.deltaTime;

            // While paused, the coroutine stays alive and checks the flag again on the next frame.
            if (!m_IsPlaying)
            {
                // Paused: the effect waits here without advancing.
                yield return null;
                continue;
            }

            if(loop)
            {
                // Repeat wraps the time into [0, EffectTime), so a looped run never passes the
                // time check below and ends only when the end transform becomes invalid; with an
                // EffectTime of 2, 1.9 + 0.2 wraps to 0.1.
                m_ElapsedTime = Mathf.Repeat(m_ElapsedTime + _deltaTime, m_EffectTime);
            }
            else
            {
                m_ElapsedTime += _deltaTime;
            }

            // A non-looping run can pass 1 on its last pass: with an EffectTime of 1 and an
            // elapsed time of 1.05, rate 1.05 is applied once before the end check.
            float _rate = m_ElapsedTime / m_EffectTime;
            SetBillboardRate(_rate);

            if (m_ElapsedTime > m_EffectTime || !IsTransformValid(m_EndTransform))
            {
                // Game object destroyed validation
                m_EndTransform = StartTransform;
                ResetEffect();
                m_EndTransform = null;
                m_IsPlaying = false;
                m_EffectCoroutine = null;
                yield break;
            }

            // The next pass waits this many seconds of scaled time rather than one frame.
            yield return new WaitForSeconds(_deltaTime);
        }
    }
}
