using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	
/// <summary>
/// Copies the mask sprite's atlas rect into the second UV channel of each vertex, so a material can
/// sample the mask alongside the main sprite.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIMaskedSprite : MonoBehaviour, IMaterialModifier, IMeshModifier
{
	Sprite main;
	Sprite mask;
	Image image;
	
	protected void Awake ()
	{
		image = GetComponent<Image> ();
	}
	
	protected void OnEnable ()
	{
		image.enabled = true;
	}
	
	protected void OnDisable ()
	{
		image.enabled = false;
	}
	
	public void Setup (Sprite main, Sprite mask)
	{
		this.main = main;
		this.mask = mask;
		this.image.sprite = main;
	}
	
	public Material GetModifiedMaterial (Material baseMaterial)
	{
		return baseMaterial;
	}
	
	public void ModifyMesh (Mesh mesh)
	{
		
	}
	
	public void ModifyMesh (VertexHelper verts)
	{
		// only calculate mask uv's during runtime, otherwise UI system freaks out :/
		if (Application.isPlaying && main != null && mask != null) {
			UIVertex vertex = new UIVertex ();
			// Normalised to the texture size, for example an x range of 64 to 128 on a 256-wide
			// atlas gives 0.25 to 0.5.
			var Left = mask.rect.xMin / mask.texture.width;
			var Right = mask.rect.xMax / mask.texture.width;
			var Top = mask.rect.yMin / mask.texture.height;
			var Bottom = mask.rect.yMax / mask.texture.height;
			
			Vector2[] newV = new Vector2[4] {
				new Vector2 (Left, Top),
				new Vector2 (Left, Bottom),
				new Vector2 (Right, Bottom),
				new Vector2 (Right, Top)
			};
			
			// The four corners are indexed by vertex number within each quad of four vertices, so
			// meshes built from several quads repeat the same corner order.
			for (int i = 0; i < verts.currentVertCount; i++) {
				verts.PopulateUIVertex (ref vertex, i);
				vertex.uv1 = newV [i % newV.Length];
				verts.SetUIVertex (vertex, i);
			}
		}
	}
}
}
