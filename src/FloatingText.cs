/*
 * Pops up a signed number: zero or more uses the positive colour pair with a "+" prefix, and less
 * than zero uses the negative pair. Init starts the exit animation at once. Update would start it
 * once stayTime has passed since appearTime, both read on the fixed-time clock.
 */
using UnityEngine;
using TMPro;

namespace PrivoTro.DragonFire
{
	public class FloatingText : MonoBehaviour
	{
		private Color positiveCol = ColorTool.ColorFromHex(0x8FBE00, true);
		private Color negativecol = ColorTool.ColorFromHex(0xF55544, true);

		private Color positiveOutlineCol = ColorTool.ColorFromHex(0x3F5C00, true);
		private Color negativeOutlineCol = ColorTool.ColorFromHex(0x6F1006, true);

		public TextMeshProUGUI text;

		private Animator anim;

		public float appearTime;
		public float stayTime;
		public static readonly float textWidth = 100;
		private bool startedAnim;

		private void BaseInit()
		{

			appearTime = Time.fixedTime;
			this.anim = GetComponent<Animator>();
			startedAnim = false;
			anim.SetBool("DoNothing", true);

		}

		public void Init(int amount)
		{
			BaseInit();
			bool positive = amount >= 0;
			text.color = positive ? positiveCol : negativecol;
			text.outlineColor = positive ? positiveOutlineCol : negativeOutlineCol;
			// Example: 5 gives "+5", 0 gives "+0" and -3 gives "-3".
			text.text = positive ? "+" + amount : amount.ToString();
			text.gameObject.SetActive(true);

			RectTransform textRectTransform = text.GetComponent<RectTransform>();
			// A small random negative z gives overlapping texts different depths.
			textRectTransform.localPosition = new Vector3(0f, 0f, UnityEngine.Random.Range(-0.01f, -0.001f));
			AnimateAway();
		}

		void Update()
		{
			// startedAnim makes sure the exit animation is triggered only once.
			if (!startedAnim && Time.fixedTime - appearTime >= stayTime)
			{
				AnimateAway();
			}
		}

		public void AnimateAway()
		{
			anim.SetBool("DoNothing", false);
			startedAnim = true;
		}

		public void Done()
		{
			// Only deactivates the object; nothing is destroyed here.
			gameObject.SetActive(false);
		}
	}
}
