using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The highlighted strip of the field where the local player may drop cards. Its quad follows
	/// the battle area each frame and widens as the hero advances.
	/// </summary>
	public class PlayerAreaVisual : MonoBehaviour
	{
		public float cardAreaSize = IngameCardDrag.placementBorderOwnField;

		private static readonly int[] quadTriangles = { 0, 2, 1, 1, 2, 3 };
		private Vector3[] vertices = new Vector3[4];
		private MeshFilter meshFilter;

		void Start()
		{
			meshFilter = GetComponent<MeshFilter>();
		}

		void LateUpdate()
		{
			BattleAreaBounds bounds = SingletonMonoBehaviour<BattleAreaBounds>.Instance;
			if (bounds == null || meshFilter == null)
			{
				return;
			}

			// The local player always plays from the left; the world is mirrored for the other side.
			bounds.GetPlayerAreaVertices(vertices, true, cardAreaSize);

			Mesh mesh = meshFilter.mesh;
			if (mesh == null)
			{
				mesh = new Mesh();
				meshFilter.mesh = mesh;
			}
			mesh.vertices = vertices;
			mesh.triangles = quadTriangles;
		}
	}
}
