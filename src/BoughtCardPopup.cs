/*
 * Shows a bought card. OnActivate instantiates the card's UI prefab one screen width to the left,
 * and Update slides it toward the horizontal centre every frame. The tech tree button is shown
 * only when the card's config has a tech tree. Close destroys the card object and pops the popup.
 * OpenTechTree pushes the tech tree scene with the card as its parameter.
 */
using UnityEngine;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	public class BoughtCardPopup : Popup {
		public RectTransform techTreeButton;

		CardUI card;

		public void Close() {
			Destroy (card.gameObject);
			card = null;
			Pop ();
		}

		public override void Update()
		{
			base.Update ();
			if (card != null)
			{
				RectTransform rc = card.gameObject.GetComponent<RectTransform>();
				float tempX = rc.anchoredPosition.x;
				float xDestination = 0;

				// This easing does not depend on frame rate: each frame covers 1 - 0.00015^dt of
				// the remaining gap. At dt = 1/60 that is about 14% per frame, and after one
				// second 99.985% of the distance is covered.
				float interpolationX = tempX + (xDestination - tempX) * (1.0f - Mathf.Pow(0.00015f, Time.deltaTime));
				rc.anchoredPosition = new Vector2 (interpolationX, rc.anchoredPosition.y);
			}
		}

		public void OpenTechTree()
		{
			if(card.Card.config.TechTreeConfig == null)
			{
				Debug.LogWarning("Card " + card.Card.config.NameKey + " does not have tech tree!");
				return;
			}
			PushChild ("TechTreeScene", card, false);
		}

		public override void OnActivate(object param)
		{
			Card c = (Card)param;

			AssetConfig bundleConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(c.config.CardUIId);
			UnityEngine.Object prefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(bundleConfig.Bundle, bundleConfig.Name);
			if(prefab != null)
			{
				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				go.transform.SetParent(transform, true);

				card = go.GetComponent<CardUI>();
				card.SetCardData (c, c.config);

				go.GetComponent<RectTransform>().localScale = Vector3.one;
				// Starting off-screen gives Update a distance to slide the card in from.
				go.GetComponent<RectTransform>().localPosition = new Vector3(-Screen.width, 0, 0);
			}

			// Each link is checked for null because card is only set when the prefab was found.
			bool techTreeExists = card != null && card.Card != null && card.Card.config != null && card.Card.config.TechTreeConfig != null;
			techTreeButton.gameObject.SetActive (techTreeExists);
		}
	};
}
