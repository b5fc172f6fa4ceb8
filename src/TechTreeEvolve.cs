using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The tech tree's evolve button: with the copies and coins the card's next star level asks for,
	/// the card evolves at once and the server is told; otherwise the tree's notification says what
	/// is missing.
	/// </summary>
	public class TechTreeEvolve : MonoBehaviour
	{
		public void Evolve()
		{
			TechTreeHandler handler = TechTreeHandler.Instance;
			Card card = handler.cardUI.Card;

			if (!card.upgradeable)
			{
				Messenger<string>.Broadcast("TechTreeNotification", LocalizationManager.Instance.GetText("DF_TECHTREE_NOT_ENOUGH_CARDS"));
				return;
			}

			if (!card.techTree.Evolve())
			{
				Messenger<string>.Broadcast("TechTreeNotification", LocalizationManager.Instance.GetText("DF_TECHTREE_NOT_ENOUGH_COINS"));
				return;
			}

			OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new EvolveCardJob(card, handler.cardPopup));
		}
	}
}
