/*
 * Writes mask texture coordinates into uv1 of every vertex of an Image, computed from the image's
 * sprite and the first mask sprite. It stores that mask's clamp rectangle, which OnMaterialModifed
 * writes to the material's single mask clamp property.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class PaletteOutfitUIUVMapping : UIUVMapping
    {
        Vector4 uvClampMask;

        static int _UVClampMask = -1;
        /// <summary>
        /// Shader property ID looked up once on first use; -1 means not yet looked up.
        /// </summary>
        public static int UVClampMask
        {
            get
            {
                if (_UVClampMask < 0)
                {
                    _UVClampMask = Shader.PropertyToID("_Clamp_UV_Mask");
                }
                return _UVClampMask;
            }
        }

        public override void Setup(Image image, Material mat, Sprite[] masks)
        {
            base.Setup(image, mat, masks);
        }

        public override void OnModifyMesh(VertexHelper vh)
        {
            // With no masks the mesh is left unchanged and the stored clamp keeps its previous
            // value.
            if (masks == null || masks.Length == 0)
            {
                return;
            }

            UIVertex vert = new UIVertex();
            List<Vector2> uvs = null;
            uvs = CalculateUVs(image.sprite, masks[0], vh.currentVertCount);

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vert, i);

                // A null result from CalculateUVs leaves each vertex unchanged.
                if (uvs != null)
                {
                    vert.uv1 = uvs[i];
                }

                vh.SetUIVertex(vert, i);
            }

            uvClampMask = CalculateUVsClamp(masks[0]);
        }

        public override void OnMaterialModifed(Material baseMat)
        {
            baseMat.SetVector(UVClampMask, new Vector4(uvClampMask.x, uvClampMask.y, uvClampMask.z, uvClampMask.w));
        }
    }
}
