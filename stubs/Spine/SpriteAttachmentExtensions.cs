// Stand-in for the sprite helpers of Spine's Unity runtime: turn a Sprite into a region or mesh attachment whose atlas page holds a material with the sprite's texture.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public static class SpriteAttachmentExtensions
	{
		private const string DefaultShader = "Spine/Skeleton";
		private static readonly Dictionary<string, AtlasRegion> regions = new Dictionary<string, AtlasRegion>();

		public static RegionAttachment ToRegionAttachment(this Sprite sprite, string name)
		{
			return sprite.ToRegionAttachment(name, new Sprite[0], DefaultShader);
		}

		/// <summary>
		/// The region, and so the material, is made once per attachment name and shader and then
		/// shared. masks[0] and masks[1] go to the material's _MaskA and _MaskB. The size is the
		/// sprite's in world units.
		/// </summary>
		public static RegionAttachment ToRegionAttachment(this Sprite sprite, string name, Sprite[] masks, string shaderName)
		{
			float pixelsPerUnit = sprite.pixelsPerUnit > 0f ? sprite.pixelsPerUnit : 100f;
			RegionAttachment attachment = new RegionAttachment(name)
			{
				width = sprite.rect.width / pixelsPerUnit,
				height = sprite.rect.height / pixelsPerUnit,
				RendererObject = GetRegion(sprite, name, masks, shaderName)
			};
			attachment.UpdateOffset();
			return attachment;
		}

		/// <summary>
		/// Keeps the original mesh's geometry and shows the sprite's texture on it.
		/// </summary>
		public static MeshAttachment ToMeshAttachment(this Sprite sprite, MeshAttachment original)
		{
			return new MeshAttachment(original.Name)
			{
				vertices = (float[])original.vertices.Clone(),
				RendererObject = GetRegion(sprite, sprite.name, new Sprite[0], DefaultShader)
			};
		}

		private static AtlasRegion GetRegion(Sprite sprite, string name, Sprite[] masks, string shaderName)
		{
			string key = name + "|" + shaderName;
			AtlasRegion region;
			if (regions.TryGetValue(key, out region) && (Material)region.page.rendererObject != null)
			{
				return region;
			}
			Material material = new Material(Shader.Find(shaderName));
			material.name = name;
			material.SetTexture(Shader.PropertyToID("_MainTex"), sprite.texture);
			string[] maskProperties = { "_MaskA", "_MaskB" };
			for (int i = 0; i < masks.Length && i < maskProperties.Length; i++)
			{
				if (masks[i] != null)
				{
					material.SetTexture(Shader.PropertyToID(maskProperties[i]), masks[i].texture);
				}
			}
			region = new AtlasRegion { name = name, page = new AtlasPage { name = name, rendererObject = material } };
			regions[key] = region;
			return region;
		}
	}
}
