// Stand-in for TextMeshPro's TMP_Text: the base of both text components, keeping the text, font asset and outline colour the game sets; its face colour is the Graphic's. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_text = "";
		[SerializeField]
		protected TMP_FontAsset m_fontAsset;
		[SerializeField]
		protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);

		public virtual string text { get { return m_text; } set { m_text = value; } }

		public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }

		public Color32 outlineColor { get { return m_outlineColor; } set { m_outlineColor = value; } }
	}
}
