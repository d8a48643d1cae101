using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LineMesh can be used to create dynamic lines.
/// </summary>
public class LineMesh : MonoBehaviour {
	public float uv_tiling_x = 1f;

	[System.Serializable]protected class LineMesh_Point {
		public Vector3 localPosition = Vector3.zero;
		public Color color = Color.white;
		public float width = 2f;
	}

	protected Mesh mesh;
	/// <summary>
	/// Mesh dirty means vertices must be re-uploaded. Points dirty forces a full rebuild of the
	/// arrays, UVs, colors and triangles.
	/// </summary>
	protected bool m_MeshDirty = false;
	protected bool m_NormalsDirty = false;
	protected bool m_PointsDirty = false;

	protected List<LineMesh_Point> m_Points = new List<LineMesh_Point>(); 

	protected Vector3[] m_CachedVertices;

	/// <summary>
	/// The tiling of the mesh in local X units (normal world space)
	/// </summary>
	public float TileX {
		get{ return uv_tiling_x; }
		set { 
			uv_tiling_x = value;
			m_MeshDirty = true;
		}
	}

	/// <summary>
	/// The material to set this mesh to
	/// </summary>
	public Material material { 
		set { GetComponent<Renderer>().material = value; }
	}

	/// <summary>
	/// The shared material to set this mesh to
	/// </summary>
	public Material sharedMaterial {
		set { GetComponent<Renderer>().sharedMaterial = value; }
	}

	/// <summary>
	/// Clear all of the points in the mesh
	/// </summary>
	public void Clear() {
		m_Points = new List<LineMesh_Point>();
		m_MeshDirty = true;
		m_NormalsDirty = true;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Adds a new point at the end of the mesh
	/// </summary>
	/// <param name="localPosition">The position in relation to the parent</param>
	/// <param name="color">The color of the point</param>
	/// <param name="width">The width of the point</param>
	public void AddPoint(Vector3 localPosition, Color color, float width=2f) {
		LineMesh_Point newPoint = new LineMesh_Point();
		newPoint.localPosition = localPosition;
		newPoint.color = color;
		newPoint.width = width;

		m_Points.Add(newPoint);
		m_MeshDirty = true;
		// Adding a point does not request normals. Only Clear does.
		m_NormalsDirty = false;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Sets the position of the point at the specified index
	/// </summary>
	/// <param name="idx">The index of the point to change</param>
	/// <param name="localPosition">The new position of the specified index</param>
	public void SetPosition(int idx, Vector3 localPosition) {
		// An unchanged position does nothing. A changed one updates the cached vertices directly,
		// without a full rebuild.
		if(localPosition != m_Points[idx].localPosition) {
			m_MeshDirty = true;
			m_Points[idx].localPosition = localPosition;

			// This point's pair is recomputed, along with the pairs of its neighbours, whose corner
			// offsets depend on it.
			if (m_CachedVertices == null || m_CachedVertices.Length != m_Points.Count * 2)
			{
				// Before the first build, or before points added since are built, the cache does not
				// match. The new position is picked up when the mesh is next built.
				return;
			}

			for (int j = Mathf.Max(0, idx - 1); j <= Mathf.Min(m_Points.Count - 1, idx + 1); j++) {
				Vector3 offset = GetOffset(j, m_Points[j].width);
				int vertIdx = j*2;
				int vert2Idx = vertIdx + 1;
				m_CachedVertices[vertIdx] = m_Points[j].localPosition + offset * 0.5f;
				m_CachedVertices[vert2Idx]= m_Points[j].localPosition - offset * 0.5f;
			}
		}
	}

	/// <summary>
	/// Gets the position at the specified index
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="idx">The index of the point to get the position from</param>
	public Vector3 GetPosition(int idx) {
		return m_Points[idx].localPosition;
	}

	/// <summary>
	/// Change the color at the specified index
	/// </summary>
	/// <param name="idx">The index of the point to change the color on</param>
	/// <param name="color">The new color to apply</param>
	public void SetColor(int idx, Color color) {
		m_Points[idx].color = color;
		m_MeshDirty = true;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Sets the colors by gradient.
	/// </summary>
	/// <param name="startColor">Start color.</param>
	/// <param name="endColor">End color.</param>
	public void SetColorsByGradient(Color startColor, Color endColor) {
		for(int i=0; i<m_Points.Count; i++) {
			// With a single point, the divisor is 0 and the result is NaN.
			m_Points[i].color = Color.Lerp(startColor, endColor, ((float)i/(float)(m_Points.Count-1)));
		}
		m_MeshDirty = true;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Change the width at the specified index
	/// </summary>
	/// <param name="idx">The index of the point to change the width on</param>
	/// <param name="width">The new width to apply</param>
	public void SetWidth(int idx, float width) {
		m_Points[idx].width = width;
		// Width changes set the points flag, so the stored vertices are rebuilt for them.
		m_MeshDirty = true;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Sets all the widths by range
	/// </summary>
	/// <param name="startWidth">Start width.</param>
	/// <param name="endWidth">End width.</param>
	public void SetWidthByRange(float startWidth, float endWidth) {
		for(int i=0; i<m_Points.Count; i++) {
			m_Points[i].width = Mathf.Lerp(startWidth, endWidth, ((float)i/(float)(m_Points.Count-1)));
		}
		m_MeshDirty = true;
		m_PointsDirty = true;
	}

	/// <summary>
	/// Creates the mesh
	/// </summary>
	void Awake() {
		if(!GetComponent<MeshFilter>()) gameObject.AddComponent<MeshFilter>();
		if(GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();

		mesh = new Mesh();
		// The mesh is assigned through sharedMesh, so this component owns it directly.
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}

	/// <summary>
	/// Updates the mesh
	/// </summary>
	private void UpdateMesh(bool recalculateNormals = false, bool rebuildMesh = false) {
		// A line needs at least two points. Fewer clears the mesh.
		if(m_Points.Count < 2) {
			mesh.Clear(); // no mesh to use right now
			return;
		}

		if (rebuildMesh)
		{
			// Each point has two vertices, one on each side of the line: 2i and 2i+1.
			m_CachedVertices = new Vector3[m_Points.Count * 2];
		}

		// variables
		Vector2[] uvs = null;
		Color32[] colors = null;
		int[] triangles = null;
		
		// Create triangles and UVs
		
		int triangleCount = (m_Points.Count - 1) * 2;
		
		if(rebuildMesh)
		{
			uvs = new Vector2[m_CachedVertices.Length];
			colors = new Color32[m_CachedVertices.Length];
			triangles = new int[triangleCount * 3];
		}

		// Init vertices
		if(rebuildMesh) {
			for(int i=0; i<m_Points.Count; i++) {
				Vector3 offset = GetOffset(i, m_Points[i].width);
				int vertIdx = i*2;
				int vert2Idx = i*2 + 1;
				Vector3 curPos = m_Points[i].localPosition;
				m_CachedVertices[vertIdx] = curPos + offset * 0.5f;
				m_CachedVertices[vert2Idx]= curPos - offset * 0.5f;
			}
		}
		
		// create uv, colors, and triangles
		if(rebuildMesh) {
			for(int i=0; i<m_Points.Count; i++) {
				int vertIdx = i*2;
				int vert2Idx = i*2 +1;
				// U grows by uv_tiling_x per point, not per unit of length. V is 1 on one side and
				// 0 on the other.
				uvs[vertIdx] = new Vector2(i*uv_tiling_x, 1.0f);
				uvs[vert2Idx]= new Vector2(i*uv_tiling_x, 0.0f);
				colors[vertIdx] = m_Points[i].color;
				colors[vert2Idx]= m_Points[i].color;

				// Indexed by point, with the last point adding no quad. The array length
				// (Count-1)*6 therefore fits exactly.
				int triangleIdx = i*6;
				if (i < m_Points.Count - 1)
				{
					triangles[triangleIdx] = vertIdx;
					triangles[triangleIdx + 1] = vert2Idx;
					triangles[triangleIdx + 2] = (i + 1) * 2;
					
					triangles[triangleIdx + 3] = vert2Idx;
					triangles[triangleIdx + 4] = (i + 1) * 2 + 1;
					triangles[triangleIdx + 5] = (i + 1) * 2;
				}
			}
		}

		// apply to mesh
		mesh.vertices = m_CachedVertices;
		if(rebuildMesh) {
			mesh.uv = uvs;
			mesh.colors32 = colors;
			mesh.triangles = triangles;
		}
		if(recalculateNormals) {
			mesh.RecalculateNormals();
		}
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Updates the mesh after transforming all the objects
	/// </summary>
	void LateUpdate() {
		if(m_MeshDirty || m_NormalsDirty) {
			UpdateMesh(m_NormalsDirty, m_PointsDirty);
			m_NormalsDirty = false;
			m_MeshDirty = false;
			m_PointsDirty = false;
		}
	}

	/// <summary>
	/// Gets the offset (used for determining width of lines at corners)
	/// </summary>
	/// <returns>The offset.</returns>
	/// <param name="idx">The index of the mesh you want to get the offset of</param>
	private Vector3 GetOffset(int idx, float width) {
		Vector3 forward = Vector3.forward;
		if (idx == 0) // if we are the first point
		{
			Vector3 dirToB = (m_Points[idx + 1].localPosition - m_Points[idx].localPosition).normalized;
			// Perpendicular to the segment in the XY plane, scaled by width. The caller halves it for
			// each side.
			forward = Vector3.Cross(dirToB, forward) * width;
			return forward;
		}
		else if (idx == m_Points.Count - 1) // if we are the last point
		{
			Vector3 dirToA = (m_Points[idx].localPosition - m_Points[idx - 1].localPosition).normalized;
			forward = Vector3.Cross(dirToA, forward) * width;
			return forward;
		}
		else // we are a middle point
		{
			Vector3 ma = (m_Points[idx].localPosition - m_Points[idx - 1].localPosition).normalized;
			Vector3 mb = (m_Points[idx + 1].localPosition - m_Points[idx].localPosition).normalized;
			// Uses the averaged perpendicular of the two adjacent segments for the corner.
			// Coincident points give a zero direction.
			return (Vector3.Cross(ma, forward) + Vector3.Cross(mb, forward)).normalized * width;
		}
	}
}
