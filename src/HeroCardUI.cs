
/*
 * Fills a hero card with the name, level and meta player of either the local player or the
 * opponent. It chooses which by comparing the card with the local player's hero card.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class HeroCardUI : CharacterCardUI {
		public Image background;
		public Image frame;

		public CardViewHero hero;

		public Canvas cardFrameCanvas;

		public override void SetCardData(Card card, CardConfig config, bool loadLowResolution = false, bool simplified = false) {
			// The frame canvas is moved to the UI sorting layer before the base setup runs.
			cardFrameCanvas.sortingLayerName = "UI";

			base.SetCardData(card, config, loadLowResolution, simplified);

			var isLocalHero = IsLocalHero(card);

			cardName.Text = GetPlayerName(isLocalHero);

			var experience = GetPlayerExperience(isLocalHero);
			LevelTop.Text = "LVL " + experience;

			hero.metaPlayer = GetMetaPlayer(isLocalHero);
		}

		string GetPlayerExperience(bool local) {
			if (local) {
				return ClientMetaGame.MetaPlayer.Level.ToString();
			} else {
				return BattleField.Instance.handler.Logic.OpponentPlayer.MetaPlayer.Level.ToString();
			}
		}

		string GetPlayerName(bool local) {
			if(local) {
				// In a scrolling battle, the local name comes from the client meta player rather
				// than from the battle logic's local player.
				if(BattleField.Instance.isScrollingBattle) {

					return ClientMetaGame.MetaPlayer.name;
				} else {
					return BattleField.Instance.handler.Logic.LocalPlayer.Name;
				}
			} else {
				return BattleField.Instance.handler.Logic.OpponentPlayer.Name;
			}
		}

		MetaPlayer GetMetaPlayer(bool local) {
			if (local) {
				return ClientMetaGame.MetaPlayer;
			} else {
				return BattleField.Instance.handler.Logic.OpponentPlayer.MetaPlayer;
			}
		}

		bool IsLocalHero(Card card) {
			var localhero = BattleField.Instance.handler.Logic.LocalPlayer.Hero;
			// A card counts as the local hero only when it is the local hero's own card;
			// any other card is treated as the opponent's.
			if (localhero.card == card) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Empty override, so hero cards skip whatever graphic assignment the base class does here.
		/// </summary>
		protected override void AssignCardGraphic(Card card, bool lowRes) {
		}
	}
}
