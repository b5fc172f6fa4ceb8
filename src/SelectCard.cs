/*
 * Toggles a card's selection on click, marking a selected card with a glow instance under its
 * FrontFace child and broadcasting CardSelected or CardDeselected. Cards already in the player's
 * deck start selected, and a CardSelectionFailed message removes the glow again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire {
	public class SelectCard : MonoBehaviour, IPointerClickHandler {
		GameObject prefab;
		GameObject glow;
		Transform frontFace;
		Card card;

		void Start() {
			var gameManagers = OnDemandSingletonMonoBehaviour<GameManagers>.Instance;
			var assetConfig = gameManagers.AssetConfigs.FindAssetConfig("CardGlow");
			this.prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
			this.frontFace = this.gameObject.transform.FindChild ("FrontFace");
			var cardUI = this.gameObject.GetComponent<CardUI> ();
			this.card = cardUI.Card;

			if (ClientMetaGame.MetaPlayer.Deck.Contains(this.card))
				this.AddGlow();

			Messenger<Card>.AddListener("CardSelectionFailed", CardSelectionFailed);
		}

		void OnDestroy() {
			Messenger<Card>.RemoveListener("CardSelectionFailed", CardSelectionFailed);
		}

		public void OnPointerClick(PointerEventData data) {
			// Whether a glow instance exists is the selection state.
			if (this.glow != null) {
				this.RemoveGlow();
				Messenger<Card>.Broadcast("CardDeselected", card);
			} else {
				this.AddGlow();
				Messenger<Card>.Broadcast("CardSelected", card);
			}
		}

		void CardSelectionFailed(Card card) {
			// Matches by config name key, so every displayed card sharing that key loses its glow.
			if (card.config.NameKey.Equals(this.card.config.NameKey)) {
				this.RemoveGlow();
			}
		}

		void AddGlow() {
			this.glow = GameObject.Instantiate(this.prefab);
			var scale = this.glow.transform.localScale;
			glow.transform.localScale = scale;
			this.glow.transform.SetParent(this.frontFace, false);
			// As the first child, the glow is drawn behind the card's other FrontFace children.
			this.glow.transform.SetSiblingIndex(0);
		}

		void RemoveGlow() {
			if (this.glow != null) {
				GameObject.Destroy(this.glow);
				this.glow = null;
			}
		}
	}
}
