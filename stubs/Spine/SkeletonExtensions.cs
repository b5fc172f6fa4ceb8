// Stand-in for the extension methods of Spine's Unity runtime on the skeleton: its tint colour.
using UnityEngine;

namespace Spine
{
	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.r = color.r;
			skeleton.g = color.g;
			skeleton.b = color.b;
			skeleton.a = color.a;
		}
	}
}
