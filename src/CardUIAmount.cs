/*
 * Shows a copy-count badge. The same text goes to both labels, then the SmartLayoutGroup is
 * re-laid; the float overload adds a smaller "x", so 3 shows as "x3".
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(SmartLayoutGroup))]
	public class CardUIAmount : MonoBehaviour
	{
		public DragonFireText strechedAmount;
		public DragonFireText extendedAmount;
		public void Init(ItemId itemId, float amount)
		{
			Init(amount.ToString());
		}

		public void Init(float amount)
		{
			Init("<size=80%>x</size>" + amount);
		}

		void Init(string amount)
		{
			gameObject.SetActive(true);
			strechedAmount.Text = amount;
			extendedAmount.Text = amount;
			GetComponent<SmartLayoutGroup>().Init();
			gameObject.SetActive(true);
		}
	}
}
