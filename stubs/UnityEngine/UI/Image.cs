// Stand-in for the engine's Image, RawImage and Text: the sprite, fill and text settings are kept; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Type m_Type;
		[SerializeField]
		private bool m_PreserveAspect;
		[SerializeField]
		private float m_FillAmount = 1f;
		[SerializeField]
		private int m_FillOrigin;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite != value)
				{
					m_Sprite = value;
					SetLayoutDirty();
				}
			}
		}

		/// <summary>
		/// Always the assigned sprite in this stub; in Unity a sprite swap set on the image takes
		/// its place.
		/// </summary>
		public Sprite overrideSprite { get { return m_Sprite; } }

		public Type type { get { return m_Type; } set { m_Type = value; } }

		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }

		public void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s == null)
			{
				return;
			}
			Canvas c = canvas;
			float pixelsPerUnit = s.pixelsPerUnit / (c != null ? c.referencePixelsPerUnit : 100f);
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
			SetLayoutDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		private Font m_Font;
		[SerializeField]
		protected string m_Text = "";

		public Font font { get { return m_Font; } set { m_Font = value; } }

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text != value)
				{
					m_Text = value;
					SetLayoutDirty();
				}
			}
		}
	}
}
