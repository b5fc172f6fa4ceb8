/*
 * Base class for UI image effects that plug into uGUI mesh and material modification.
 * ModifyMesh(VertexHelper) and GetModifiedMaterial forward to abstract methods in subclasses, and
 * Setup supplies the image, material and mask sprites those methods use. The static helpers locate
 * a packed mask sprite within its atlas so the mask can be sampled in step with the main sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{

    public abstract class UIUVMapping : MonoBehaviour, IMaterialModifier, IMeshModifier
    {

        protected Image image;
        protected Material mat;
        protected Sprite[] masks;

        public virtual void Setup(Image image, Material mat, Sprite[] masks)
        {
            this.image = image;
            this.mat = mat;
            this.masks = masks;
        }

        public abstract void OnModifyMesh(VertexHelper verts);
        public abstract void OnMaterialModifed(Material baseMat);

        public void ModifyMesh(VertexHelper verts)
        {
            OnModifyMesh(verts);
        }

        /// <summary>
        /// This overload does nothing, so only the VertexHelper path reaches subclasses.
        /// </summary>
        public void ModifyMesh(Mesh mesh)
        {

        }

        /// <summary>
        /// Returns null for a null or unpacked mask. Otherwise it returns four atlas UVs in the
        /// order bottom-left, top-left, top-right, bottom-right, with each edge moved in by the
        /// difference between the main and mask padding divided by the mask texture size.
        /// vertexCount only sets the list capacity. For example, a left padding of 4 on the main
        /// sprite and 0 on the mask, in a 256-wide texture, gives dx1 = 0.015625.
        /// </summary>
        public static List<Vector2> CalculateUVs(Sprite mainSprite, Sprite mask, int vertexCount = 4)
        {
            if (mask == null || !mask.packed) return null;
            var maskTexture = mask.texture;
            var uvs = new List<Vector2>(vertexCount);
            var mainPadding = DataUtility.GetPadding(mainSprite);
            var maskPadding = DataUtility.GetPadding(mask);
            var maskOuterUV = DataUtility.GetOuterUV(mask);
            var dx1 = (mainPadding.x - maskPadding.x) / maskTexture.width;
            var dy1 = (mainPadding.y - maskPadding.y) / maskTexture.height;
            var dx2 = (mainPadding.z - maskPadding.z) / maskTexture.width;
            var dy2 = (mainPadding.w - maskPadding.w) / maskTexture.height;
            uvs.Add(new Vector2(maskOuterUV.x + dx1, maskOuterUV.y + dy1));
            uvs.Add(new Vector2(maskOuterUV.x + dx1, maskOuterUV.w - dy2));
            uvs.Add(new Vector2(maskOuterUV.z - dx2, maskOuterUV.w - dy2));
            uvs.Add(new Vector2(maskOuterUV.z - dx2, maskOuterUV.y + dy1));
            return uvs;
        }

        public static Vector4 CalculateUVsClamp(Sprite mask)
        {
            if (mask == null || !mask.packed) return Vector4.zero;
            var maskOuterUV = DataUtility.GetOuterUV(mask);
            return maskOuterUV;
        }

        /// <summary>
        /// The same material object is returned, so subclasses must apply their changes to baseMat
        /// in place.
        /// </summary>
        public Material GetModifiedMaterial(Material baseMaterial)
        {
            OnMaterialModifed(baseMaterial);
            return baseMaterial;
        }

    }

}
