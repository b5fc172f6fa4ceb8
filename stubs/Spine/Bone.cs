// Stand-in for Spine's Bone: a bone's local pose and its world transform, computed down the bone hierarchy.
using System;

namespace Spine
{
	public class Bone
	{
		internal readonly BoneData data;
		internal readonly Skeleton skeleton;
		internal readonly Bone parent;
		internal float x, y, rotation, scaleX, scaleY;
		internal float a, b, c, d;
		public float worldX, worldY;

		public float WorldX { get { return worldX; } }

		public float WorldY { get { return worldY; } }

		internal Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			this.data = data;
			this.skeleton = skeleton;
			this.parent = parent;
			SetToSetupPose();
		}

		internal void SetToSetupPose()
		{
			x = data.x;
			y = data.y;
			rotation = data.rotation;
			scaleX = data.scaleX;
			scaleY = data.scaleY;
		}

		internal void UpdateWorldTransform()
		{
			double radians = rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
			if (parent == null)
			{
				float flip = skeleton.flipX ? -1f : 1f;
				a = la * flip;
				b = lb * flip;
				c = lc;
				d = ld;
				// Unlike Spine, the skeleton's own x and y are not added to the root.
				worldX = x * flip;
				worldY = y;
				return;
			}
			Bone p = parent;
			worldX = p.a * x + p.b * y + p.worldX;
			worldY = p.c * x + p.d * y + p.worldY;
			a = p.a * la + p.b * lc;
			b = p.a * lb + p.b * ld;
			c = p.c * la + p.d * lc;
			d = p.c * lb + p.d * ld;
		}
	}
}
