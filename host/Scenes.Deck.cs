using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterDeck()
		{
			EngineHost.RegisterScene("DeckBuilder", BuildDeckBuilder);
			// The drop effect is an empty object.
			EngineHost.RegisterAsset("CardDropPoof_FX", () => new GameObject("Effect"));
		}

		/// <summary>
		/// The deck builder from the village: the top bar, the collection's page of twelve card
		/// slots with its page buttons, the player's deck as a widget of thumbnails and as the
		/// expanded row of card slots a card is dropped on, the deck's name, average mana and
		/// theme colours, and the auto fill, reset and new deck buttons.
		/// </summary>
		private static void BuildDeckBuilder()
		{
			EventSystemObject();
			GameObject canvas = Canvas("DeckBuilder");
			// The deck builder's canvas gets a camera of its own.
			canvas.GetComponent<Canvas>().worldCamera = new GameObject("DeckBuilderCamera").AddComponent<Camera>();
			DeckBuilderUI ui = canvas.AddComponent<DeckBuilderUI>();
			ui.id = "DeckBuilder";
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			DeckBackgroundHandler background = canvas.AddComponent<DeckBackgroundHandler>();
			background.backgrounds.Add(Child<Image>(canvas, "Background"));
			background.minorTheme.Add(Child<Image>(canvas, "Ribbon"));

			ui.cardBrowser = Child<CardBrowser>(canvas, "CardBrowser");
			ui.cardBrowser.gridLayout = Child<GridLayoutGroup>(ui.cardBrowser.gameObject, "Grid");
			// The slot array is exactly one page long, with slots named CardSlot0 upwards.
			ui.cardBrowser.cardContainer = new DeckCardSlot[CardBrowser.maximumCardsPerPage];
			for (int i = 0; i < CardBrowser.maximumCardsPerPage; i++)
			{
				DeckCardSlot slot = Child<DeckCardSlot>(ui.cardBrowser.gridLayout.gameObject, "CardSlot" + i);
				slot.canvasGroup = slot.gameObject.AddComponent<CanvasGroup>();
				slot.gameObject.AddComponent<CardBrowserCardDragHandler>();
				ui.cardBrowser.cardContainer[i] = slot;
			}
			ui.cardBrowser.nextButton = GameButton(canvas, "NextPageButton", ui.OnNextPageClick).gameObject;
			ui.cardBrowser.previousButton = GameButton(canvas, "PreviousPageButton", ui.OnPreviousPageClick).gameObject;

			PlayerDeckBrowser deck = Child<PlayerDeckBrowser>(canvas, "PlayerDeck");
			ui.playerDeckBrowser = deck;
			deck.animatorController = deck.gameObject.AddComponent<Animator>();
			deck.animatorController.runtimeAnimatorController = new RuntimeAnimatorController();
			// Both states last 0.3 s.
			deck.animatorController.runtimeAnimatorController.AddState("Widget", 0.3f);
			deck.animatorController.runtimeAnimatorController.AddState("Expanded", 0.3f);
			// With no source state, Show moves to Expanded and Hide moves to Widget from whatever
			// state is playing.
			deck.animatorController.runtimeAnimatorController.AddTransition(null, "Show", 0f, "Expanded");
			deck.animatorController.runtimeAnimatorController.AddTransition(null, "Hide", 0f, "Widget");
			Child(deck.gameObject, "PlayerDeckButton").AddComponent<PlayerDeckTouchHandler>();

			deck.widgetDeck = Child<WidgetPlayerDeckBrowser>(deck.gameObject, "WidgetDeck");
			deck.widgetDeck.slots = new List<WidgetCardSlot>();
			deck.expanderDeck = Child<ExpandedPlayerDeckBrowser>(deck.gameObject, "ExpandedDeck");
			deck.expanderDeck.hideObject = Child(deck.gameObject, "ExpandedDeckShade");
			deck.expanderDeck.slots = new List<PlayerDeckCardSlot>();
			// Index i is the same deck place in both the widget list and the expanded list, so the
			// two lists stay the same length.
			for (int i = 0; i < PlayerConfig.DeckSize; i++)
			{
				deck.widgetDeck.slots.Add(DeckThumbnail(deck.widgetDeck.gameObject, i));

				PlayerDeckCardSlot slot = Child<PlayerDeckCardSlot>(deck.expanderDeck.gameObject, "DeckSlot" + i);
				slot.canvasGroup = slot.gameObject.AddComponent<CanvasGroup>();
				slot.emptySlotImage = slot.gameObject.AddComponent<Image>();
				slot.container = Child(slot.gameObject, "Container");
				slot.wiggleController = slot.gameObject.AddComponent<WiggleAnimationController>();
				slot.wiggleController.animator = slot.gameObject.AddComponent<Animator>();
				slot.gameObject.AddComponent<PlayerDeckCardDragHandler>();
				slot.gameObject.AddComponent<CardSlotDropHandler>();
				deck.expanderDeck.slots.Add(slot);
			}

			MultipleDecksHandler decks = deck.widgetDeck.gameObject.AddComponent<MultipleDecksHandler>();
			decks.deckText = Child<DragonFireText>(deck.widgetDeck.gameObject, "DeckName");
			// The page buttons get an Image, which MultipleDecksHandler holds instead of the
			// button.
			decks.nextDeckButton = GameButton(deck.widgetDeck.gameObject, "NextDeckButton", decks.OnNextButtonClick).gameObject.AddComponent<Image>();
			decks.previousDeckButton = GameButton(deck.widgetDeck.gameObject, "PreviousDeckButton", decks.OnPreviousButtonClick).gameObject.AddComponent<Image>();
			Child<AverageDeckMana>(deck.widgetDeck.gameObject, "AverageMana").targetDisplayText = Child<DragonFireText>(deck.widgetDeck.gameObject, "AverageManaText");
			GameButton(canvas, "AutoFillButton", ui.OnAutoFillDeck).gameObject.AddComponent<DeckBuilderAutoFillButtonState>();
			GameButton(canvas, "ResetButton", ui.OnResetActiveDeck).gameObject.AddComponent<DeckBuilderResetButtonState>();
			GameButton(canvas, "NewDeckButton", ui.OnCreateNewDeckClick);
			GameButton(canvas, "OutfitButton", ui.OnOutfitPopupClicked);
		}
		/// <summary>
		/// A card's face for a card not owned yet, as the collection shows it: its hidden art and
		/// corner, and what unlocks it.
		/// </summary>
		/// <summary>
		/// A deck widget's slot, the thumbnail of the card at that place in the deck.
		/// </summary>
		private static WidgetCardSlot DeckThumbnail(GameObject widget, int index)
		{
			WidgetCardSlot thumbnail = Child<WidgetCardSlot>(widget, "WidgetCardSlot" + index);
			thumbnail.canvasGroup = thumbnail.gameObject.AddComponent<CanvasGroup>();
			thumbnail.cardPreviewImage = Child<Image>(thumbnail.gameObject, "Thumbnail");
			thumbnail.cardPreviewBorder = Child<Image>(thumbnail.gameObject, "Border");
			return thumbnail;
		}

		private static void LockedCardFace(CardUI card)
		{
			// These parts hang off the card root rather than the front face.
			card.hiddenCardImage = Child<Image>(card.gameObject, "HiddenCardImage");
			card.hiddenCardCornerImage = Child<Image>(card.gameObject, "HiddenCardCorner");
			card.unlockConditionNotFound = Child(card.gameObject, "UnlockNotFound");
			// Each unlock condition has its own object with a Text child, shown for that condition
			// alone.
			card.unlockConditionEpisode = Child(card.gameObject, "UnlockEpisode");
			card.unlockConditionEpisodeText = Child<DragonFireText>(card.unlockConditionEpisode, "Text");
			card.unlockConditionLevel = Child(card.gameObject, "UnlockLevel");
			card.unlockConditionLevelText = Child<DragonFireText>(card.unlockConditionLevel, "Text");
		}
	}
}
