// Stand-in for the engine's textures, sprites, fonts and TextMesh: real pixel storage and PNG encoding, sizes and UVs computed, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		internal int widthValue = 128;
		internal int heightValue = 128;

		public virtual int width { get { return widthValue; } set { widthValue = value; } }
		public virtual int height { get { return heightValue; } set { heightValue = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		private Color32[] pixels;
		private static Texture2D black;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			widthValue = width;
			heightValue = height;
			this.format = format;
		}

		private Texture2D()
		{
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		/// A 4x4 texture of transparent black.
		public static Texture2D blackTexture { get { return black ?? (black = new Texture2D(4, 4) { name = "Black" }); } }

		private Color32[] Pixels { get { return pixels ?? (pixels = new Color32[widthValue * heightValue]); } }

		public Color GetPixel(int x, int y)
		{
			// Always clamps; Unity clamps or repeats per the texture's wrap mode.
			x = Mathf.Clamp(x, 0, widthValue - 1);
			y = Mathf.Clamp(y, 0, heightValue - 1);
			return Pixels[y * widthValue + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < widthValue && y < heightValue)
			{
				Pixels[y * widthValue + x] = color;
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		/// Copies from the active render texture; nothing is ever drawn there, so the copied pixels are transparent black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color32 c = new Color32(0, 0, 0, 0);
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, c);
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)widthValue);
			WriteBigEndian(header, 4, (uint)heightValue);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				for (int y = heightValue - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < widthValue; x++)
					{
						Color32 c = Pixels[y * widthValue + x];
						z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> pool = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			widthValue = width;
			heightValue = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }

		public RenderTextureFormat format { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			RenderTexture rt = pool.Find(t => t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
			if (rt != null)
			{
				pool.Remove(rt);
				return rt;
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !pool.Contains(temp))
			{
				pool.Add(temp);
			}
		}
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;
		private Vector2 m_Pivot;
		private float m_PixelsPerUnit = 100f;
		private Vector4 m_Border;

		/// A blank placeholder for art that isn't here: a 128x128 texture, centred pivot.
		private Sprite() : this(null, new Rect(0f, 0f, 128f, 128f), new Vector2(64f, 64f), 100f, Vector4.zero)
		{
		}

		private Sprite(Texture2D texture, Rect rect, Vector2 pivotPixels, float pixelsPerUnit, Vector4 border)
		{
			m_Texture = texture ?? new Texture2D((int)rect.width, (int)rect.height) { name = "Placeholder" };
			m_Rect = rect;
			m_Pivot = pivotPixels;
			m_PixelsPerUnit = pixelsPerUnit;
			m_Border = border;
		}

		/// pivot is normalized (0..1 over the rect), as the engine takes it; 100 pixels per unit.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null)
			{
				return null;
			}
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), 100f, Vector4.zero);
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
		public Vector4 border { get { return m_Border; } }
		public bool packed { get { return false; } }

		/// Local bounds in world units, the pivot at the origin.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class Font : Object
	{
	}

	public sealed class TextMesh : Component
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private Font m_Font;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
	}
}

namespace UnityEngine.Sprites
{
	public static class DataUtility
	{
		/// The sprite's rect in the texture's 0..1 space: (xMin, yMin, xMax, yMax).
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			Rect r = sprite.rect;
			float w = sprite.texture.width, h = sprite.texture.height;
			return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
		}

		/// The same rect less the sprite's border (left, bottom, right, top).
		public static Vector4 GetInnerUV(Sprite sprite)
		{
			Rect r = sprite.rect;
			Vector4 b = sprite.border;
			float w = sprite.texture.width, h = sprite.texture.height;
			return new Vector4((r.xMin + b.x) / w, (r.yMin + b.y) / h, (r.xMax - b.z) / w, (r.yMax - b.w) / h);
		}

		/// Transparent pixels trimmed around the packed sprite: none here.
		public static Vector4 GetPadding(Sprite sprite)
		{
			return Vector4.zero;
		}
	}
}
