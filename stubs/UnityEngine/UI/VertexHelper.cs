// Stand-in for the engine's UIVertex and VertexHelper: a real vertex and index store that reads from and fills a Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f), color = Color.white };
	}

	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> verts = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public VertexHelper()
		{
		}

		public VertexHelper(Mesh m)
		{
			Vector3[] positions = m.vertices;
			Color32[] colors = m.colors32;
			Vector2[] uv0 = m.uv;
			Vector2[] uv1 = m.uv2;
			Vector3[] normals = m.normals;
			Vector4[] tangents = m.tangents;
			for (int i = 0; i < positions.Length; i++)
			{
				UIVertex v = UIVertex.simpleVert;
				v.position = positions[i];
				v.color = i < colors.Length ? colors[i] : v.color;
				v.uv0 = i < uv0.Length ? uv0[i] : Vector2.zero;
				v.uv1 = i < uv1.Length ? uv1[i] : Vector2.zero;
				v.normal = i < normals.Length ? normals[i] : v.normal;
				v.tangent = i < tangents.Length ? tangents[i] : v.tangent;
				verts.Add(v);
			}
			indices.AddRange(m.triangles);
		}

		public int currentVertCount { get { return verts.Count; } }

		public void Clear()
		{
			verts.Clear();
			indices.Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = verts[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			verts[i] = vertex;
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
		{
			verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			AddVert(position, color, uv0, Vector2.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices.Add(idx0);
			indices.Add(idx1);
			indices.Add(idx2);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices)
			{
				stream.Add(verts[i]);
			}
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (UIVertex v in verts)
			{
				indices.Add(this.verts.Count);
				this.verts.Add(v);
			}
		}

		/// <summary>
		/// No vertex-count check in this stub; Unity's FillMesh throws an ArgumentException at
		/// 65000 vertices or more and recalculates bounds afterwards.
		/// </summary>
		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			int n = verts.Count;
			Vector3[] positions = new Vector3[n];
			Color32[] colors = new Color32[n];
			Vector2[] uv0 = new Vector2[n];
			Vector2[] uv1 = new Vector2[n];
			Vector3[] normals = new Vector3[n];
			Vector4[] tangents = new Vector4[n];
			for (int i = 0; i < n; i++)
			{
				positions[i] = verts[i].position;
				colors[i] = verts[i].color;
				uv0[i] = verts[i].uv0;
				uv1[i] = verts[i].uv1;
				normals[i] = verts[i].normal;
				tangents[i] = verts[i].tangent;
			}
			mesh.vertices = positions;
			mesh.colors32 = colors;
			mesh.uv = uv0;
			mesh.uv2 = uv1;
			mesh.normals = normals;
			mesh.tangents = tangents;
			mesh.triangles = indices.ToArray();
		}
	}
}
