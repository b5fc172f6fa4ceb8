/*
 * Draws an Image whose sprite is paired with a second mask sprite and rendered with the
 * UI/ImageMask shader. OnPopulateMesh builds a quad mesh for the sprite as tiled, sliced or
 * simple. When a mask is set, it also builds one for the mask the same way and emits the
 * combination of the two. GetModifiedMaterial hands out a material that every ImageMask using the
 * same mask sprite shares, reference-counted in a static table. RemoveMaterial releases one
 * reference and destroys the material when its count reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.TelnoRio {
	public class ImageMask : Image, IMaterialModifier {
		
		public Sprite mask;
		public SpriteType mainSpriteType;
		public SpriteType maskSpriteType;
		public Vector4 slicedMainBorder;
		public Vector4 slicedMaskBorder;
		public bool spriteRoundTiles;
		public bool maskRoundTiles;
		public bool setSpritePixelsPerUnit;
		public bool setMaskPixelsPerUnit;
		
		
		public int spritePixelsPerUnit = 100;
		public int maskPixelsPerUnit = 100;
		QuadMesh quadMeshSource = new QuadMesh ();
		QuadMesh quadMeshMask = new QuadMesh ();
		
		protected class Entry {
			public Material material;
			public uint count;
		}
		/// <summary>
		/// Shared by all instances and keyed by the mask sprite's instance ID. The count records
		/// how many AddMaterial calls currently hold the entry's material.
		/// </summary>
		protected static Dictionary<int, Entry> materials = new Dictionary<int, Entry> ();
		
		/// <summary>
		/// Ratio of sprite pixels per unit to the canvas reference pixels per unit.
		/// setSpritePixelsPerUnit overrides the sprite's own value, and 100 is used for either side
		/// when it is absent. For example, a 200 ppu sprite on a 100 ppu canvas gives 2.
		/// </summary>
		public float SpritePixelsPerUnit { 
			get {
				float spritePixels = 100;
				if (overrideSprite)
					spritePixels = overrideSprite.pixelsPerUnit;
				
				if (setSpritePixelsPerUnit)
					spritePixels = spritePixelsPerUnit;
				
				float canvasPixels = 100;
				if (canvas)
					canvasPixels = canvas.referencePixelsPerUnit;
								
				return spritePixels / canvasPixels;
			}
		}
		
		/// <summary>
		/// Same ratio for the mask sprite, where setMaskPixelsPerUnit takes precedence over
		/// mask.pixelsPerUnit.
		/// </summary>
		public float MaskPixelsPerUnit { 
			get {
				float maskPixels = 100;
				if (mask)
					maskPixels = mask.pixelsPerUnit;
				
				if (setMaskPixelsPerUnit)
					maskPixels = maskPixelsPerUnit;
				
				float canvasPixels = 100;
				if (canvas)
					canvasPixels = canvas.referencePixelsPerUnit;

				return maskPixels / canvasPixels;
			}
		}
		
		protected override void OnPopulateMesh (VertexHelper toFill)
		{
			toFill.Clear ();
			
			// Without a sprite, the standard Image mesh is produced and the mask is ignored.
			if (overrideSprite == null) {
				base.OnPopulateMesh (toFill);
			} else {
				// generate quad for the main sprite
				if (mainSpriteType == SpriteType.Tiled)
					QuadMeshGeneration.GenerateTiledSprite (quadMeshSource, overrideSprite, spriteRoundTiles, this, color, SpritePixelsPerUnit);
				else if (mainSpriteType == SpriteType.Sliced)
					QuadMeshGeneration.GenerateSlicedSprite (quadMeshSource, overrideSprite, slicedMainBorder, this, color, SpritePixelsPerUnit);
				else
					QuadMeshGeneration.GenerateSimpleSprite (quadMeshSource, overrideSprite, this, color);
				
				if (mask == null) {
					// if the mask is not defined, render only the main sprite...
					quadMeshSource.AddToVertexHelper (toFill);
				} else {
					// otherwise generate quad for the mask, which will replace the main sprite quad
					if (maskSpriteType == SpriteType.Tiled)
						QuadMeshGeneration.GenerateTiledSprite (quadMeshMask, mask, maskRoundTiles, this, Color.white, MaskPixelsPerUnit);
					else if (maskSpriteType == SpriteType.Sliced)
						QuadMeshGeneration.GenerateSlicedSprite (quadMeshMask, mask, slicedMaskBorder, this, Color.white, MaskPixelsPerUnit);
					else
						QuadMeshGeneration.GenerateSimpleSprite (quadMeshMask, mask, this, Color.white);
					
					QuadMesh combinedMesh = quadMeshSource + quadMeshMask;
					combinedMesh.AddToVertexHelper (toFill);
				}
			}
		}
		
		void OnDrawGizmosSelected ()
		{
		}
		
		static Shader _shader;
		public static Shader shader {
			get {
				// The shader is looked up once and cached. Shader.Find returns null when no shader
				// of that name exists, so in that case the lookup repeats on the next access.
				return _shader ?? (_shader = Shader.Find ("UI/ImageMask"));
			}
		}
		
		public override Material GetModifiedMaterial (Material baseMaterial)
		{
			if (overrideSprite == null || overrideSprite == null || mask == null) {
				return base.GetModifiedMaterial (baseMaterial);
			} else {
				// The shared material for this mask is referenced before the previous
				// m_MaskMaterial is released. When both are the same material, its count therefore
				// never drops to zero, so it is not destroyed while still in use.
				Material mat = AddMaterial (baseMaterial, mask);
				RemoveMaterial (m_MaskMaterial);
				Material newMaterial = base.GetModifiedMaterial (mat);
				newMaterial.shader = shader;
				newMaterial.SetTexture ("_Mask", mask.texture);
				return newMaterial;
			}
		}
		
		protected override void OnDisable ()
		{
			// Releases this graphic's reference on the shared mask material, so the material is
			// destroyed once no enabled instance uses it.
			RemoveMaterial (m_MaskMaterial);
			base.OnDisable ();
		}
		
		protected static Material AddMaterial (Material baseMaterial, Sprite mask)
		{
			Entry entry;
			// An entry whose material has already been destroyed compares equal to null, so it is
			// treated as missing and replaced.
			if (materials.TryGetValue (mask.GetInstanceID (), out entry) && entry.material != null) {
				entry.count++;
				entry.material.SetTexture ("_Mask", mask.texture);
				return entry.material;
			}
			
			Material newMaterial = new Material (baseMaterial);
			newMaterial.shader = shader;
			newMaterial.SetTexture ("_Mask", mask.texture);
			materials [mask.GetInstanceID ()] = new Entry {
				material = newMaterial,
				count = 1
			};
			return newMaterial;
		}
		
		public static void RemoveMaterial (Material customMat)
		{
			if (customMat == null)
				return;
			
			foreach (var kvp in materials) {
				var entry = kvp.Value;
				if (entry.material == customMat) {
					// Removing from materials during the foreach is only workable because the
					// method returns immediately after the removal.
					if (--entry.count == 0) {
						DestroyImmediate (entry.material);
						entry.material = null;
						materials.Remove (kvp.Key);
						return;
					}
				}
			}
		}
		
		public enum SpriteType {
			Tiled,
			Sliced,
			Streched
		}
	}
}
