// Stand-in for the engine's navigation (NavMesh and its queries): no navigation mesh is baked here, so every query reports that none exists.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
	}

	public sealed class NavMeshPath
	{
		private Vector3[] cornerList = new Vector3[0];

		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners { get { return (Vector3[])cornerList.Clone(); } }

		internal void Clear()
		{
			cornerList = new Vector3[0];
			status = NavMeshPathStatus.PathInvalid;
		}
	}

	public static class NavMesh
	{
		private static readonly Dictionary<int, float> areaCosts = new Dictionary<int, float>();

		/// With no navigation mesh no path exists: the path is cleared and marked invalid.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.Clear();
			return false;
		}

		/// Nothing to hit without a navigation mesh.
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, distance = float.PositiveInfinity };
			return false;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
			return false;
		}

		public static void SetAreaCost(int areaIndex, float cost)
		{
			areaCosts[areaIndex] = cost;
		}
	}
}
