/*
 * Writes a horizontal 0-to-1 coordinate into every vertex's uv1 while copying uv0.y, so a material
 * can read a left-to-right position across the graphic. The material itself passes through
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    public class SimpleUV1Generator : MonoBehaviour,IMaterialModifier, IMeshModifier
    {
        private RectTransform _rect;

        private RectTransform rect
        {
            get
            {
                if(_rect == null)
                    _rect = GetComponent<RectTransform>();
                return _rect;
            }
        }

        public Material GetModifiedMaterial(Material baseMaterial)
        {
            return baseMaterial;
        }

        public void ModifyMesh(VertexHelper vh)
        {
            UIVertex vertex = new UIVertex();
            UIVertex leftVertex = new UIVertex();
            UIVertex rightVertex = new UIVertex();
            if (vh.currentVertCount == 0)
                return;
            vh.PopulateUIVertex(ref leftVertex, 0);
            // The horizontal span is taken as the distance between the first and last vertices in
            // the vertex list.
            vh.PopulateUIVertex(ref rightVertex, vh.currentVertCount - 1);
            float xDistance = Mathf.Abs(leftVertex.position.x - rightVertex.position.x);
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // Positions are local to the pivot, so with pivot.x 0.5 and a span of 200, x =
                // -100 maps to 0 and x = 100 maps to 1.
                float uvX =( vertex.position.x + xDistance * rect.pivot.x) / xDistance;
                vertex.uv1 = new Vector2(uvX, vertex.uv0.y);
                vh.SetUIVertex(vertex,i);
            }
        }

        public void ModifyMesh(Mesh mesh)
        {
            
        }
    }
}
