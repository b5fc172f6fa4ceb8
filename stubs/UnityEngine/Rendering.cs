// Stand-in for the engine's renderers, meshes, materials and shaders: they keep what the game sets (colours, floats, textures by name) and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}

		/// Every shader the game names exists here, one instance per name.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!found.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				found[name] = shader;
			}
			return shader;
		}

		/// <summary>
		/// Always true here, where Unity reports whether the shader can run on the current
		/// hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> properties = new Dictionary<int, object>();
		private readonly HashSet<string> keywords = new HashSet<string>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<int, object> p in source.properties)
			{
				properties[p.Key] = p.Value;
			}
			keywords.UnionWith(source.keywords);
		}

		private Material()
		{
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		private T Get<T>(int id, T fallback)
		{
			object v;
			return properties.TryGetValue(id, out v) && v is T ? (T)v : fallback;
		}

		public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetColor(int id, Color value) { properties[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Get(id, Color.white); }
		public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int id, float value) { properties[id] = value; }
		public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int id, int value) { SetFloat(id, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public int GetInt(int id) { return (int)GetFloat(id); }
		public void SetVector(string name, Vector4 value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetVector(int id, Vector4 value) { properties[id] = value; }
		public Vector4 GetVector(string name) { return Get(Shader.PropertyToID(name), Vector4.zero); }
		public Vector4 GetVector(int id) { return Get(id, Vector4.zero); }
		public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int id, Texture value) { properties[id] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
		public Texture GetTexture(int id) { return Get<Texture>(id, null); }

		public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST")] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(Shader.PropertyToID(name + "_ST"), Vector2.zero); }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }

		internal override object MemberwiseCloneObject()
		{
			return new Material(this);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> properties = new Dictionary<int, object>();

		public void Clear() { properties.Clear(); }
		public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { properties[nameID] = value; }
		public void SetFloat(int nameID, float value) { properties[nameID] = value; }
		public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] private Material[] m_Materials = new Material[0];
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private int m_SortingOrder;
		[SerializeField] private string m_SortingLayerName = "Default";
		private bool instanced;
		private readonly Dictionary<int, object> block = new Dictionary<int, object>();

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
				instanced = false;
			}
		}

		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); instanced = false; } }

		/// The renderer's own copy of its materials, made on first use, as the engine does.
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set
			{
				m_Materials = (Material[])value.Clone();
				instanced = true;
			}
		}

		private void Instance()
		{
			if (instanced)
			{
				return;
			}
			instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
				{
					Material copy = new Material(m_Materials[i]);
					copy.name = m_Materials[i].name + " (Instance)";
					m_Materials[i] = copy;
				}
			}
		}

		/// The renderer keeps a copy of the block's values.
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block.Clear();
			foreach (KeyValuePair<int, object> p in properties.properties)
			{
				block[p.Key] = p.Value;
			}
		}

		/// World bounds: the local bounds of the drawn shape through the transform, a point at the object otherwise.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 p = m.MultiplyPoint3x4(corner);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal virtual Bounds LocalBounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null && filter.m_Mesh != null ? filter.m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_FlipX;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }

		internal override Bounds LocalBounds { get { return m_Sprite != null ? m_Sprite.bounds : base.LocalBounds; } }
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] m_Positions = new Vector3[0];
		[SerializeField] private bool m_UseWorldSpace = true;
		[SerializeField] private float m_StartWidth = 1f;
		[SerializeField] private float m_EndWidth = 1f;

		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

		public void SetVertexCount(int count)
		{
			Array.Resize(ref m_Positions, count);
		}

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] internal Mesh m_Mesh;
		private bool instanced;

		/// The filter's own copy of its mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (!instanced && m_Mesh != null)
				{
					m_Mesh = (Mesh)Instantiate(m_Mesh);
				}
				instanced = true;
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				instanced = true;
			}
		}
	}

	/// Vertex streams as arrays; setting the vertices recomputes the bounds.
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Vector2[] m_Uv2 = new Vector2[0];
		private Color32[] m_Colors32 = new Color32[0];
		private int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = (Color32[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public Bounds bounds { get; set; }
		public int subMeshCount { get; set; } = 1;

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors32 = new Color32[0];
			m_Triangles = new int[0];
			bounds = default(Bounds);
		}

		public void MarkDynamic()
		{
		}

		/// <summary>
		/// Topology and submesh are ignored and the indices become the triangle list, where Unity
		/// keeps each submesh's indices and topology.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			triangles = indices;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = default(Bounds);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public static class Graphics
	{
		/// Nothing is drawn; the destination keeps its pixels.
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		/// <summary>
		/// This draws nothing as well, so the material's shader never runs, where Unity renders the
		/// source through it into the destination.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
		}
	}
}
