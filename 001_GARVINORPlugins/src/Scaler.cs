/*
 * Runs in edit mode as well, writing originalMesh's vertices, scaled per axis, into the
 * MeshFilter's mesh and reapplying when scale changes. Reset takes this object's MeshFilter and
 * its mesh as the source.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Scaler:MonoBehaviour
{
	[SerializeField] private MeshFilter meshFilter;
	[SerializeField] private Mesh originalMesh;
	[SerializeField] private Vector3 scale=Vector3.one;

	private Vector3 previousScale;
	private Vector3[] vertices;
	private Vector3[] originalVertices;
	private bool meshAlreadyCopied;
	
	private void Reset()
	{
		meshFilter = GetComponent<MeshFilter>();
		originalMesh = meshFilter.mesh;
	}

	private void Start()
	{
		Scale(scale);
	}

	private void Update()
	{
		if (scale != previousScale)
		{
			Scale(scale);
			previousScale = scale;
		}
	}

	public void Scale(Vector3 scale)
	{
		this.scale = scale;
		Scale();
	}

	private void Scale()
	{
		if (originalMesh == null) return;
		int vertexCount = originalMesh.vertexCount;
		if (vertices == null) vertices = new Vector3[vertexCount];
		// Original positions are read once and reused, so scalings don't compound: (2,1,1) then
		// (3,1,1) gives 3 times, not 6.
		if (originalVertices == null)
		{
			originalVertices = new Vector3[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				originalVertices[i] = originalMesh.vertices[i];
			}
		}
		for (int i = 0; i < originalVertices.Length; i++)
		{
			vertices[i] = originalVertices[i];
			// Per axis: vertex (1, 2, 3) with scale (2, 0.5, 1) becomes (2, 1, 3).
			vertices[i]=new Vector3(scale.x*vertices[i].x,scale.y*vertices[i].y,scale.z*vertices[i].z);
		}
		if (meshFilter.mesh == null) meshFilter.mesh = new Mesh();
		meshFilter.mesh.vertices = vertices;
		// Attributes are copied once, into a mesh with no triangles such as the new one above,
		// after the vertices so that triangle indices refer to existing vertices.
		if (!meshAlreadyCopied && meshFilter.mesh.triangles.Length < 1)
		{
			meshFilter.mesh.triangles = originalMesh.triangles;
			meshFilter.mesh.colors = originalMesh.colors;
			meshFilter.mesh.colors32 = originalMesh.colors32;
			meshFilter.mesh.normals = originalMesh.normals;
			meshFilter.mesh.tangents = originalMesh.tangents;
			meshFilter.mesh.uv = originalMesh.uv;
			meshAlreadyCopied = true;
		}
	}
}
