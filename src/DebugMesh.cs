/*
 * Editor helper for inspecting a mesh. It can log each vertex color or primary UV to the console.
 * While the object is selected, it draws each vertex normal as a ray in world space, tinted by
 * m_GizmoColor and scaled by m_GizmoHeight.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class DebugMesh : MonoBehaviour
{
	public Mesh m_Mesh;
	public float m_GizmoHeight = 0.1f;
	public Color m_GizmoColor = Color.blue;

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor, so m_Mesh starts out as
	/// the shared mesh of the required MeshFilter.
	/// </summary>
	private void Reset()
	{
		m_Mesh = GetComponent<MeshFilter>().sharedMesh;
	}

	public void PrintVerticeColor()
	{
		for (var i = 0; i < m_Mesh.colors.Length; i++)
		{
			Debug.Log(m_Mesh.colors[i], null);
		}
	}

	public void PrintUV1()
	{
		for (var i = 0; i < m_Mesh.uv.Length; i++)
		{
			Debug.Log(m_Mesh.uv[i], null);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = m_GizmoColor;
		for (int i = 0; i < m_Mesh.vertices.Length; i++)
		{
			// The vertex is transformed as a point, so translation applies; the normal is
			// transformed as a direction, so it does not.
			Vector3 worldPoint = this.transform.localToWorldMatrix.MultiplyPoint3x4(m_Mesh.vertices[i]);
			Vector3 worldVector = this.transform.localToWorldMatrix.MultiplyVector(m_Mesh.normals[i]);
			Gizmos.DrawRay(worldPoint, worldVector * m_GizmoHeight);
		}
	}
}
