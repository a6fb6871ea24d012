using UnityEngine;

/// <summary>
/// Debug hex tile. Setting FlatTopped rebuilds the MeshFilter's mesh as a hexagon one unit wide
/// from corner to corner, so its bounds give the tile size the builder lays out with.
/// </summary>
public class Hexagon : MonoBehaviour
{
	private bool m_flatTopped;

	public bool FlatTopped
	{
		get { return m_flatTopped; }
		set
		{
			m_flatTopped = value;
			BuildMesh();
		}
	}

	private void BuildMesh()
	{
		// Centre first, then the six corners: flat-topped ones at 0, 60, ... degrees, pointy ones
		// at 30, 90, ... degrees.
		Vector3[] vertices = new Vector3[7];
		int[] triangles = new int[18];
		float startAngle = m_flatTopped ? 0f : 30f;

		for (int i = 0; i < 6; ++i)
		{
			float angle = (startAngle + i * 60f) * Mathf.Deg2Rad;
			vertices[i + 1] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * 0.5f;

			// Clockwise as seen from the camera, so the faces are not culled.
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = (i + 1) % 6 + 1;
			triangles[i * 3 + 2] = i + 1;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
