/*
 * Writes mask texture coordinates into uv1 of every vertex of an Image, derived from the image's
 * sprite and the first mask sprite by the base class CalculateUVs. It also stores a clamp
 * rectangle for that mask, which OnMaterialModifed writes to the material's mask A clamp property.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class OutfitUIUVMapping : UIUVMapping
    {
        Vector4 uvClampMaskA;
        Vector4 uvClampMaskB;

        // maskA
        static int _UVClampMaskA = -1;
        /// <summary>
        /// Shader property ID looked up once on first use; -1 means not yet looked up.
        /// </summary>
        public static int UVClampMaskA
        {
            get
            {
                if (_UVClampMaskA < 0)
                {
                    _UVClampMaskA = Shader.PropertyToID("_Clamp_UV_MaskA");
                }
                return _UVClampMaskA;
            }
        }

        // maskB
        static int _UVClampMaskB = -1;
        public static int UVClampMaskB
        {
            get
            {
                if (_UVClampMaskB < 0)
                {
                    _UVClampMaskB = Shader.PropertyToID("_Clamp_UV_MaskB");
                }
                return _UVClampMaskB;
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
            if (masks == null || masks.Length < 1)
            {
                return;
            }

            UIVertex vert = new UIVertex();
            List<Vector2> uvs = null;
            uvs = CalculateUVs(image.sprite, masks[0], vh.currentVertCount);

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vert, i);

                // When CalculateUVs returns null, each vertex is written back unchanged.
                if (uvs != null)
                {
                    vert.uv1 = uvs[i];
                }

                vh.SetUIVertex(vert, i);
            }

            uvClampMaskA = CalculateUVsClamp(masks[0]);
        }

        /// <summary>
        /// Only the mask A clamp is sent to the material.
        /// </summary>
        public override void OnMaterialModifed(Material baseMat)
        {
            baseMat.SetVector(UVClampMaskA, new Vector4(uvClampMaskA.x, uvClampMaskA.y, uvClampMaskA.z, uvClampMaskA.w));
        }
    }
}
