using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The game's text component. It keeps its own text and colour and hands them to the
	/// DfTextCompnent, which builds the Unity and TMPro renderers on the child objects and
	/// switches off the ones the selected language does not use.
	/// </summary>
	public class DragonFireText : MonoBehaviour
	{
		[SerializeField]
		private string text = string.Empty;

		[SerializeField]
		private Color color = Color.white;

		private DfTextCompnent dftc = new DfTextCompnent();

		public DfTextCompnent Dftc
		{
			get
			{
				// The renderers are built on first use: UI renderers when this object sits on a
				// canvas (it has a RectTransform), world-space ones otherwise.
				if (!dftc.IsUpdated)
				{
					dftc.NeedCanvas = transform is RectTransform;
					dftc.AddComponent(gameObject);
					dftc.RemoveComponent(gameObject);
					dftc.SetText(text);
					dftc.SetColor(color);
				}
				return dftc;
			}
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Dftc.SetText(value);
			}
		}

		public Color Color
		{
			get { return color; }
			set
			{
				color = value;
				Dftc.SetColor(value);
			}
		}

		/// <summary>
		/// Size of this object's rectangle, which the text children share.
		/// </summary>
		public Vector2 Dimension
		{
			get
			{
				RectTransform rectTransform = transform as RectTransform;
				return rectTransform != null ? rectTransform.rect.size : Dftc.GetDimension();
			}
		}

		public float PreferredHight
		{
			get { return Dftc.GetPreferredHight(); }
		}

		public float PreferredWidth
		{
			get { return Dftc.GetPreferredWidth(); }
		}

		public Vector3? TextEndPosition
		{
			get { return Dftc.GetTextEndPosition(); }
		}

		public bool activeInHierarchy
		{
			get { return Dftc.ActiveInHierarchy(); }
		}

		public void SetActive(bool active)
		{
			Dftc.SetActive(active);
		}

		private void Awake()
		{
			// Builds the children at once, so labels localized by LocalizeLanguages find them.
			Dftc.SetText(text);
		}
	}
}
