// Stand-in for Spine's attachments: the named region and mesh pieces a slot can show, with the region's corner maths.
using System;

namespace Spine
{
	public abstract class Attachment
	{
		public string Name { get; private set; }

		protected Attachment(string name)
		{
			Name = name;
		}
	}

	public class RegionAttachment : Attachment
	{
		public float x, y, rotation, scaleX = 1f, scaleY = 1f, width, height;
		private readonly float[] offset = new float[8];

		public float Width { get { return width; } set { width = value; } }

		public float Height { get { return height; } set { height = value; } }

		public object RendererObject { get; set; }

		public RegionAttachment(string name) : base(name)
		{
		}

		/// <summary>
		/// Recomputes the four corners (bottom-left, top-left, top-right, bottom-right) around the
		/// attachment's position, after a change of size, scale or rotation.
		/// </summary>
		public void UpdateOffset()
		{
			float left = -width / 2f * scaleX, bottom = -height / 2f * scaleY;
			float right = width / 2f * scaleX, top = height / 2f * scaleY;
			double radians = rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			SetCorner(0, left, bottom, cos, sin);
			SetCorner(2, left, top, cos, sin);
			SetCorner(4, right, top, cos, sin);
			SetCorner(6, right, bottom, cos, sin);
		}

		private void SetCorner(int index, float localX, float localY, float cos, float sin)
		{
			offset[index] = localX * cos - localY * sin + x;
			offset[index + 1] = localX * sin + localY * cos + y;
		}

		/// <summary>
		/// Writes the corners in skeleton space as x,y pairs in the order of UpdateOffset.
		/// </summary>
		public void ComputeWorldVertices(Bone bone, float[] worldVertices)
		{
			for (int i = 0; i < 8; i += 2)
			{
				float ox = offset[i], oy = offset[i + 1];
				worldVertices[i] = bone.a * ox + bone.b * oy + bone.worldX;
				worldVertices[i + 1] = bone.c * ox + bone.d * oy + bone.worldY;
			}
		}
	}

	public class MeshAttachment : Attachment
	{
		internal float[] vertices = new float[0];

		public object RendererObject { get; set; }

		public MeshAttachment(string name) : base(name)
		{
		}
	}
}
