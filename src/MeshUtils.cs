using UnityEngine;

namespace PrivoTro.DragonFire
{
	public static class MeshUtils
	{
		/// <summary>
		/// Local bounds of the first mesh on the object or its children (a skeleton's generated mesh, for
		/// instance); empty bounds at the origin while no mesh is there.
		/// </summary>
		public static Bounds GetMeshBounds(GameObject gameObject)
		{
			MeshFilter filter = gameObject.GetComponentInChildren<MeshFilter>();
			Mesh mesh = filter != null ? filter.mesh : null;
			return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}

		/// <summary>
		/// Fills the mesh with a grid of horizontalSegments x verticalSegments quads of the given size,
		/// placed so the pivot (0..1 on each axis) sits at the origin. The plane lies in XY facing -Z, or
		/// in XZ facing +Y when horizontal. UVs run 0..1 across it. clear empties the mesh first.
		/// </summary>
		public static void CreatePlane(Mesh mesh, int horizontalSegments, int verticalSegments, Vector2 size, Vector2 pivot, bool clear, bool horizontal)
		{
			int columns = horizontalSegments + 1;
			Vector3[] vertices = new Vector3[columns * (verticalSegments + 1)];
			Vector3[] normals = new Vector3[vertices.Length];
			Vector2[] uv = new Vector2[vertices.Length];
			for (int j = 0; j <= verticalSegments; j++)
			{
				for (int i = 0; i <= horizontalSegments; i++)
				{
					Vector2 t = new Vector2((float)i / horizontalSegments, (float)j / verticalSegments);
					float x = (t.x - pivot.x) * size.x;
					float y = (t.y - pivot.y) * size.y;
					int index = j * columns + i;
					vertices[index] = horizontal ? new Vector3(x, 0f, y) : new Vector3(x, y, 0f);
					normals[index] = horizontal ? Vector3.up : Vector3.back;
					uv[index] = t;
				}
			}

			int[] triangles = new int[horizontalSegments * verticalSegments * 6];
			int n = 0;
			for (int j = 0; j < verticalSegments; j++)
			{
				for (int i = 0; i < horizontalSegments; i++)
				{
					// Clockwise seen from the facing side, as the engine draws front faces.
					int bottomLeft = j * columns + i;
					int topLeft = bottomLeft + columns;
					triangles[n++] = bottomLeft;
					triangles[n++] = topLeft;
					triangles[n++] = topLeft + 1;
					triangles[n++] = bottomLeft;
					triangles[n++] = topLeft + 1;
					triangles[n++] = bottomLeft + 1;
				}
			}

			if (clear)
			{
				mesh.Clear();
			}
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.triangles = triangles;
		}
	}
}
