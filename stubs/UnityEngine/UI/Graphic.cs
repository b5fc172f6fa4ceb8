// Stand-in for the engine's Graphic and MaskableGraphic: color, material and raycast target kept, modifiers applied to the material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }

	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}

	public interface IMeshModifier
	{
		void ModifyMesh(Mesh mesh);

		void ModifyMesh(VertexHelper verts);
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material defaultGraphicMaterial;

		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private Color m_Color = Color.white;
		[SerializeField]
		private bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

		public virtual Material material
		{
			get
			{
				if (m_Material != null)
				{
					return m_Material;
				}
				if (defaultGraphicMaterial == null)
				{
					defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
					defaultGraphicMaterial.name = "Default UI Material";
				}
				return defaultGraphicMaterial;
			}
			set
			{
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get
			{
				Material current = material;
				foreach (IMaterialModifier modifier in GetComponents<IMaterialModifier>())
				{
					current = modifier.GetModifiedMaterial(current);
				}
				return current;
			}
		}

		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// Does nothing in this stub; Unity's Graphic queues a graphic rebuild so the new material
		/// is applied.
		/// </summary>
		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetLayoutDirty()
		{
			if (IsActive())
			{
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetLayoutDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic, IMaterialModifier
	{
		[System.NonSerialized]
		protected Material m_MaskMaterial;

		/// <summary>
		/// Unchanged here; Unity's MaskableGraphic returns a stencil material when a mask applies.
		/// </summary>
		public virtual Material GetModifiedMaterial(Material baseMaterial)
		{
			return baseMaterial;
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public virtual void ModifyMesh(Mesh mesh)
		{
			using (VertexHelper vh = new VertexHelper(mesh))
			{
				ModifyMesh(vh);
				vh.FillMesh(mesh);
			}
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
	}
}
