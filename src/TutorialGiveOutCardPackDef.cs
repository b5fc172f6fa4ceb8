/*
 * Claims a named tutorial card pack from the store and waits for the purchase result. Success
 * opens the card pack popup and moves the tutorial to OnSuccessCheckpoint; failure shows a
 * connection error. Both handlers remove both listeners and set ended, which releases the exit
 * requirement.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialGiveOutCardPackDef : TutorialDef
	{
		public string cardPackName = StoreConstants.TutorialCardPackTechTree;
		public StoreConstants.ProductTierOverride packColor = StoreConstants.ProductTierOverride.ColorPvp1;
		public TutorialStatus.Event OnSuccessCheckpoint;

		private CardPackPopup.InitData data;
		private bool ended = false;

		protected override void ActivateInstantly()
		{
			var sProduct = Store.Instance.products.GetProductByName(cardPackName);

			// If the product is missing, only an error is logged and no exit requirement is added.
			if(sProduct != null)
			{
				this.data = new CardPackPopup.InitData
				   {
					   initialPosition = Vector3.zero,
					   product = sProduct,
					   source = "Tutorial",
					   packColor = packColor
				   };

				Messenger<ItemList>.AddListener("StorePurchased", OnReadyToOpenReceived);
				Messenger<RDVService.Error>.AddListener("StorePurchaseFailed", OnCardPackError);
				Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", false);
				Store.Instance.ClaimTutorialPack(sProduct);

				var delegateReq = new DelegateRequirement(HasEnded);
				exitRequirements.Add(delegateReq);
			}
			else
			{
				Debug.LogError("Tech tree tutorial card pack not found: " + cardPackName);
			}
		}

		private bool HasEnded()
		{
			return ended;
		}

		private void OnReadyToOpenReceived(ItemList _unused)
		{  
			// The popup is pushed as a child of whichever menu is topmost, using the data built at
			// activation.
			MenuState currentTopMenuState = MenuManager.instance.GetTopmostState();
			currentTopMenuState.PushChild("CardPackPopupScene", data);

			Messenger<ItemList>.RemoveListener("StorePurchased", OnReadyToOpenReceived);
			Messenger<RDVService.Error>.RemoveListener("StorePurchaseFailed", OnCardPackError);

			ended = true;
			tutorialStepID = OnSuccessCheckpoint;
		}

		private void OnCardPackError(RDVService.Error error)
		{
			// Only IllegalOperation still moves on to the success checkpoint; other errors leave
			// the step ID unchanged.
			if(error == RDVService.Error.IllegalOperation) {
				tutorialStepID = OnSuccessCheckpoint;
			}

			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));

			Messenger<ItemList>.RemoveListener("StorePurchased", OnReadyToOpenReceived);
			Messenger<RDVService.Error>.RemoveListener("StorePurchaseFailed", OnCardPackError);

			ended = true;
		}
	}
}
