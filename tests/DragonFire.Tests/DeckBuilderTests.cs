using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The deck builder from the map's button: the player's deck and collection, a card dragged
	/// from the collection onto a card of the deck, and the deck kept on leaving.
	/// </summary>
	public class DeckBuilderTests : BehindTheLicenceTest
	{
		private const int Knight = 2;
		private const int Bat = 8;

		public DeckBuilderTests()
		{
			// The deck builder's state of a fresh process.
			DeckBuilder.activeDeck = null;
			DeckBuilder.activeDeckIndex = 0;
			DeckBuilder.restoreDecks.Clear();
		}

		private static void OpenTheDeckBuilder()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DeckBuilderButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DeckBuilder" && DeckBuilderUI.instance != null && !MenuManager.IsDoingTransition(false), 6000);
		}

		private static CardSlot Slot(CardSlot[] slots, int cardId)
		{
			return slots.First(s => !s.isEmpty && s.card.config.Id == cardId);
		}

		private static string Ids(System.Collections.Generic.IEnumerable<Card> cards)
		{
			return string.Join(",", cards.Select(c => c.config.Id));
		}

		/// <summary>
		/// A finger on a card, moved over some frames onto another, lifted there: the events in the
		/// order the event system sends them.
		/// </summary>
		private static void DragOnto(GameObject card, GameObject target)
		{
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = card, pointerDrag = card, position = card.transform.position };
			ExecuteEvents.Execute(card, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.beginDragHandler);
			for (int frame = 0; frame < 10; frame++)
			{
				EngineHost.RunFrame();
				data.position = Vector3.Lerp(card.transform.position, target.transform.position, frame / 9f);
				ExecuteEvents.Execute(card, data, ExecuteEvents.dragHandler);
			}
			data.pointerEnter = target;
			ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(target, data, ExecuteEvents.dropHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.endDragHandler);
			ExecuteEvents.Execute(target, data, ExecuteEvents.pointerExitHandler);
		}

		[Fact]
		public void ACollectionCardDraggedOntoADeckCardReplacesItAndTheNewDeckIsKeptAndPlayed()
		{
			OpenTheDeckBuilder();
			DeckBuilderUI ui = DeckBuilderUI.instance;
			string deck = Ids(ClientMetaGame.MetaPlayer.Deck);
			Assert.Equal(deck, Ids(ui.playerDeckBrowser.widgetDeck.slots.Select(s => s.card)));
			Assert.False(Slot(ui.cardBrowser.cardContainer, Bat).isSelected);
			Assert.True(Slot(ui.cardBrowser.cardContainer, Knight).isSelected);

			DragOnto(Slot(ui.cardBrowser.cardContainer, Bat).gameObject, Slot(ui.playerDeckBrowser.expanderDeck.slots.ToArray(), Knight).gameObject);
			RunFrames(30);
			string newDeck = deck.Replace(Knight + ",", "") + "," + Bat;
			Assert.Equal(newDeck, Ids(DeckBuilder.activeDeck));
			Assert.True(Slot(ui.cardBrowser.cardContainer, Bat).isSelected);
			Assert.False(Slot(ui.cardBrowser.cardContainer, Knight).isSelected);
			Assert.Contains(ui.playerDeckBrowser.widgetDeck.slots, s => s.card != null && s.card.config.Id == Bat);

			Press("BackButton");
			RunUntil(() => ui.playerDeckBrowser.isWidgetActive && !ui.playerDeckBrowser.inTransition);
			RunFrames(40);
			Press("BackButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);
			RunFrames(30);
			Assert.Equal(newDeck, Ids(ClientMetaGame.MetaPlayer.Deck));
			Assert.Equal(newDeck, string.Join(",", Game.Server.Backend.GetPlayerData(Email)["inventory"]["decks"]["0"]));

			// The next battle deals its hand from the new deck.
			Press("ContinueButton");
			RunUntil(() => GameObject.Find("Level_Episode1_Gen_1") != null);
			Touch.Press(GameObject.Find("Level_Episode1_Gen_1").GetComponentInChildren<ClickableNode>().gameObject);
			Press("PlayButton");
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.MovingBattle);
			Player player = BattleField.Instance.handler.Logic.LocalPlayer;
			Assert.Equal(PlayerConfig.HandSize, player.Hand.cards.Count);
			Assert.Equal(newDeck.Split(',').Select(int.Parse).OrderBy(id => id), player.Hand.cards.Concat(player.Deck.cards).OrderBy(id => id));
		}
	}
}
