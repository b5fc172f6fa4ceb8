using System.Collections.Generic;
using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The deck builder from the map's button: the player's deck and collection, cards dragged
	/// between them, the game's own buttons, and the deck kept on leaving.
	/// </summary>
	public class DeckBuilderTests : BehindTheLicenceTest
	{
		private const int Knight = 2;
		private const int Bat = 8;

		internal static void ToTheDeckBuilder()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DeckBuilderButton");
			// A higher frame limit than the other waits, to allow for the scene load.
			RunUntil(() => SceneManager.GetActiveScene().name == "DeckBuilder" && DeckBuilderUI.instance != null && !MenuManager.IsDoingTransition(false), 6000);
		}

		private static DeckBuilderUI OpenTheDeckBuilder()
		{
			LogInToTheMap();
			ToTheDeckBuilder();
			return DeckBuilderUI.instance;
		}

		private static void BackOnTheMap()
		{
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);
			RunFrames(30);
		}

		private static CardSlot Collection(int cardId)
		{
			return DeckBuilderUI.instance.cardBrowser.cardContainer.First(s => !s.isEmpty && s.card.config.Id == cardId);
		}

		private static GameObject InDeck(int cardId)
		{
			return DeckBuilderUI.instance.playerDeckBrowser.expanderDeck.slots.First(s => !s.isEmpty && s.card.config.Id == cardId).gameObject;
		}

		private static string Ids(IEnumerable<Card> cards)
		{
			return string.Join(",", cards.Select(c => c.config.Id));
		}

		private static string ServerDeck()
		{
			return string.Join(",", Game.Server.Backend.GetPlayerData(Email)["inventory"]["decks"]["0"]);
		}

		/// <summary>
		/// A finger on a card, moved over some frames onto another (or nowhere), lifted there: the
		/// events in the order the event system sends them.
		/// </summary>
		internal static void DragOnto(GameObject card, GameObject target)
		{
			// The press starts at the card's own position, and the same event data is carried
			// through every event, as the event system does.
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = card, pointerDrag = card, position = card.transform.position };
			ExecuteEvents.Execute(card, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.beginDragHandler);
			// Ten drag steps, one frame each. frame / 9f runs from 0 to 1, so the last step sits
			// on the target, or on the origin when there is no target.
			for (int frame = 0; frame < 10; frame++)
			{
				EngineHost.RunFrame();
				data.position = Vector3.Lerp(card.transform.position, target == null ? Vector3.zero : target.transform.position, frame / 9f);
				ExecuteEvents.Execute(card, data, ExecuteEvents.dragHandler);
			}
			// After the move, enter, up, drop, end-drag and exit follow in the order the event
			// system sends them on a release over the target.
			data.pointerEnter = target;
			ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(target, data, ExecuteEvents.dropHandler);
			ExecuteEvents.Execute(card, data, ExecuteEvents.endDragHandler);
			ExecuteEvents.Execute(target, data, ExecuteEvents.pointerExitHandler);
			// Frames for the deck to rebuild after the drop.
			RunFrames(30);
		}

		[Fact]
		public void ACollectionCardDraggedOntoADeckCardReplacesItAndTheNewDeckIsKeptAndPlayed()
		{
			DeckBuilderUI ui = OpenTheDeckBuilder();
			string deck = Ids(ClientMetaGame.MetaPlayer.Deck);
			Assert.Equal(deck, Ids(ui.playerDeckBrowser.widgetDeck.slots.Select(s => s.card)));
			// isSelected marks the collection cards that are in the deck.
			Assert.False(Collection(Bat).isSelected);
			Assert.True(Collection(Knight).isSelected);

			DragOnto(Collection(Bat).gameObject, InDeck(Knight));
			// The Knight's id is removed and the Bat's appended at the end, so a deck "1,2,3"
			// becomes "1,3,8".
			string newDeck = deck.Replace(Knight + ",", "") + "," + Bat;
			Assert.Equal(newDeck, Ids(DeckBuilder.activeDeck));
			Assert.True(Collection(Bat).isSelected);
			Assert.False(Collection(Knight).isSelected);
			Assert.Contains(ui.playerDeckBrowser.widgetDeck.slots, s => s.card != null && s.card.config.Id == Bat);

			// Back closes the opened deck first, then leaves.
			Press("BackButton");
			RunUntil(() => ui.playerDeckBrowser.isWidgetActive && !ui.playerDeckBrowser.inTransition);
			RunFrames(40);
			Press("BackButton");
			BackOnTheMap();
			Assert.Equal(newDeck, Ids(ClientMetaGame.MetaPlayer.Deck));
			Assert.Equal(newDeck, ServerDeck());

			MapProgressTests.StartLevel("Level_Episode1_Gen_1");
			Player player = BattleField.Instance.handler.Logic.LocalPlayer;
			Assert.Equal(PlayerConfig.HandSize, player.Hand.cards.Count);
			// The hand plus what is left of the draw deck must be the new deck. Both sides are
			// sorted, since drawing changes the order.
			Assert.Equal(newDeck.Split(',').Select(int.Parse).OrderBy(id => id), player.Hand.cards.Concat(player.Deck.cards).OrderBy(id => id));
		}

		[Fact]
		public void ADeckLeftShortIsNotKeptTheGameOffersToFillItAndFilledItIsKept()
		{
			DeckBuilderUI ui = OpenTheDeckBuilder();
			string serverDeck = ServerDeck();
			// The deck is expanded first, so its expanderDeck slots exist for InDeck.
			Touch.Press(GameObject.Find("PlayerDeckButton"));
			RunUntil(() => !ui.playerDeckBrowser.isWidgetActive && !ui.playerDeckBrowser.inTransition);
			// Dropped on nothing, the card leaves the deck.
			DragOnto(InDeck(Knight), null);
			Assert.Equal(PlayerConfig.DeckSize - 1, DeckBuilder.activeDeck.Count);
			Assert.False(Collection(Knight).isSelected);

			Press("BackButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is UserConfirmationPopup);
			RunFrames(60);
			Assert.Equal("DeckBuilder", SceneManager.GetActiveScene().name);
			Assert.Contains(Object.FindObjectsOfType<ConfirmationPopupLayout>(), l => l.gameObject.activeInHierarchy && l.Message.Text == "Your deck needs more cards.");
			// The short deck never reached the server.
			Assert.Equal(serverDeck, ServerDeck());

			// The fill offer is accepted: the deck is filled to full size with no duplicates.
			Press("NeutralButtonWithIcon");
			BackOnTheMap();
			Assert.Equal(PlayerConfig.DeckSize, ClientMetaGame.MetaPlayer.Deck.Distinct().Count());
			// The server's deck follows after the map is back, so the test waits for it.
			RunUntil(() => ServerDeck() == Ids(ClientMetaGame.MetaPlayer.Deck));
		}

		[Fact]
		public void ResetBringsBackTheDeckAsItWasAndAFullDeckCannotBeAutoFilled()
		{
			DeckBuilderUI ui = OpenTheDeckBuilder();
			string deck = Ids(DeckBuilder.activeDeck);
			DragonFireButton reset = GameObject.Find("ResetButton").GetComponent<DragonFireButton>();
			RunUntil(() => reset.button != null);
			// Reset stays disabled while the deck is unchanged, and auto-fill stays disabled while
			// the deck is full.
			Assert.False(reset.button.interactable);
			Assert.False(GameObject.Find("AutoFillButton").GetComponent<DragonFireButton>().button.interactable);
			DragOnto(Collection(Bat).gameObject, InDeck(Knight));
			Assert.NotEqual(deck, Ids(DeckBuilder.activeDeck));
			Assert.True(reset.button.interactable);

			Press("ResetButton");
			RunFrames(30);
			Assert.Equal(deck, Ids(DeckBuilder.activeDeck));
			Assert.Equal(deck, Ids(ui.playerDeckBrowser.widgetDeck.slots.Select(s => s.card)));
			Assert.False(Collection(Bat).isSelected);
			Assert.False(reset.button.interactable);
		}
	}
}
