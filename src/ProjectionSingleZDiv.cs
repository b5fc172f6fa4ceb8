using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Keeps one material property block on a unit's renderer, so hit colour and alpha can be set
	/// per unit without copying its material. The block is handed to the renderer every frame.
	/// </summary>
	public class ProjectionSingleZDiv : MonoBehaviour
	{
		public MaterialPropertyBlock materialBlock { get; private set; }

		private Renderer meshRenderer;

		void Awake()
		{
			materialBlock = new MaterialPropertyBlock();
			meshRenderer = GetComponent<Renderer>();
		}

		void LateUpdate()
		{
			if (meshRenderer != null)
			{
				meshRenderer.SetPropertyBlock(materialBlock);
			}
		}
	}
}
