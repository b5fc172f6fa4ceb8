using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Whole-unit footprint of a placeable item or spot on the ground plane.
	/// </summary>
	[Serializable]
	public struct Dimension
	{
		public int width;
		public int depth;

		public int area { get { return width * depth; } }

		public void SetDimension(int width, int depth)
		{
			this.width = width;
			this.depth = depth;
		}
	}
}
