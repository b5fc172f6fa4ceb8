/*
 * Keeps a lazily loaded copy of the player's active deck and deck index, and provides the sorting,
 * filtering, theme and validity checks the deck-building screen uses. Cards are ordered by mana
 * cost, then theme, then their own comparison. Cards whose theme is already in the active deck,
 * plus generic cards, come ahead of all others. A deck holds at most two non-generic themes:
 * AcceptsCardOfTheme, GenerateRandomDeck and TryAddingCardToDeck each work within that limit, and
 * the major and minor theme helpers choose between the two themes by card count and average mana.
 * TryAddingCardToDeck adds to the meta player's stored deck list, not to the cached copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public static class DeckBuilder
  {
    /// <summary>
    /// Null until activeDeck is first read; the getter then copies the meta player's deck into a
    /// new list, so edits to this list leave the stored deck untouched.
    /// </summary>
    private static List<Card> _activeDeck;

    /// <summary>
    /// Null means not loaded yet. The getter fills it from the meta player on first read, and the
    /// setter overrides it without writing anything back.
    /// </summary>
    private static int? _activeDeckIndex = null;

    /// <summary>
    /// IncreaseActiveDeckIndex and DecreaseActiveDeckIndex go through this getter, so the first
    /// change starts from the meta player's stored index. No range check is done here.
    /// </summary>
    public static int activeDeckIndex
    {
      get
      {
        if (!_activeDeckIndex.HasValue)
        {
          _activeDeckIndex = ClientMetaGame.MetaPlayer.ActiveDeckIndex;
        }

        return _activeDeckIndex.Value;
      }
      set
      {
        _activeDeckIndex = value;
      }
    }

    public static List<Card> activeDeck
    {
      get
      {
        // The copy is made only once. Later changes to the meta player's deck are not seen here
        // until activeDeck is set to null or replaced.
        if (_activeDeck == null)
          _activeDeck = new List<Card>(ClientMetaGame.MetaPlayer.Deck);
        return _activeDeck;
      }

      set
      {
        _activeDeck = value;
      }
    }

    /// <summary>
    /// Gives an empty list instead of null when the meta player returns null for that index, so
    /// callers can iterate without checking.
    /// </summary>
    public static List<Card> GetDeck(int index) => ClientMetaGame.MetaPlayer.GetDeck(index) ?? new List<Card>();

    public static float activeDeckAverageMana
    {
      get
      {
        return Utilities.GetDeckAverageMana(activeDeck);
      }
    }

    /// <summary>
    /// True only for exactly DeckSize cards, so a list longer than DeckSize does not count as full.
    /// </summary>
    public static bool isDeckFull => activeDeck.Count == PlayerConfig.DeckSize;

    public static Dictionary<int, List<Card>> restoreDecks = new Dictionary<int, List<Card>>();

    /// <summary>
    /// Returns a new sorted list and leaves cardList unchanged. Cards whose theme is used in the
    /// active deck, or is the generic theme, form the first group; all other cards form the second
    /// group. Each group is sorted on its own. Example: the active deck uses theme A, and the input
    /// is [B cost 1, A cost 3, Gen cost 2]. The result is [Gen 2, A 3, B 1], because B sorts after
    /// both despite its lower cost.
    /// </summary>
    public static List<Card> GetCardsSorted(IEnumerable<Card> cardList)
    {
      // This will array sort by mana cost, if same mana cost same theme, if same theme, same character sort.
      System.Comparison<Card> cardComparer = (c1, c2) =>
      {
        CardConfig cardC1 = c1.config;
        CardConfig cardC2 = c2.config;
        if (cardC1.ManaCost != cardC2.ManaCost)
        {
          return cardC1.ManaCost.CompareTo(cardC2.ManaCost);
        }

        if (cardC1.theme != cardC2.theme)
        {
          return cardC1.theme.CompareTo(cardC2.theme);
        }

        // Used only when mana cost and theme are both equal; CardConfig's own comparison settles
        // the order.
        return cardC1.CompareTo(cardC2);
      };

      List<string> usedThemes = ThemeUtil.GetUsedThemes(activeDeck);
      // Adding the generic theme makes generic cards always sort into the first group.
      usedThemes.Add(ThemeUtil.Themes.Gen.ToString());

      var usedThemesCards = cardList.Filter(c => usedThemes.Contains(c.config.theme));
      var unusedThemesCards = cardList.Filter(c => !usedThemes.Contains(c.config.theme));

      List<Card> sortedUsedCardList = new List<Card>(usedThemesCards);
      sortedUsedCardList.Sort(cardComparer);
      List<Card> sortedUnusedCardList = new List<Card>(unusedThemesCards);
      sortedUnusedCardList.Sort(cardComparer);

      List<Card> sortedCardList = new List<Card>(sortedUsedCardList);
      sortedCardList.AddRange(sortedUnusedCardList);

      return sortedCardList;
    }

    /// <summary>
    /// Matches on config reference, so two Card objects with the same config count as the same
    /// card. A null card gives false.
    /// </summary>
    public static bool ActiveDeckContains(Card c)
    {
      if (c == null)
      {
        return false;
      }

      for (int i = 0; i < activeDeck.Count; ++i)
      {
        if (activeDeck[i].config == c.config)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Compares position by position on config Id, so the same cards in a different order are not
    /// equal. A length mismatch returns false before any card is read.
    /// </summary>
    public static bool ActiveDeckIsEqual(List<Card> deckToCompare)
    {
      if (activeDeck.Count != deckToCompare.Count)
      {
        return false;
      }

      for (int i = 0; i < activeDeck.Count; ++i)
      {
        Card card = activeDeck[i];
        Card compareToCard = deckToCompare[i];
        if (card.config.Id != compareToCard.config.Id)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Keeps the input order; it only filters by exact theme string and does not sort.
    /// </summary>
    public static List<Card> GetCardsByTheme(IEnumerable<Card> cardList, string theme)
    {
      List<Card> sortedCardList = new List<Card>(cardList);
      IEnumerable<Card> themeSortedList = sortedCardList.Where(c => c.config.theme == theme);

      return themeSortedList.ToList<Card>();
    }

    /// <summary>
    /// Returns a new list ordered by CardConfig.CompareTo; the input is not changed.
    /// </summary>
    public static List<CardConfig> GetCardConfigsSorted(IEnumerable<CardConfig> cardList)
    {
      List<CardConfig> sortedCardList = new List<CardConfig>(cardList);

      sortedCardList.Sort((c1, c2) =>
      {
        return c1.CompareTo(c2);
      });

      return sortedCardList;
    }

    /// <summary>
    /// A full deck is required only when the player has at least DeckSize visible cards; otherwise
    /// one card is enough. Example: DeckSize 8 and 5 visible cards gives a required size of 1. The
    /// cheat check skips all of this.
    /// </summary>
    public static bool CheckIfDeckOK()
    {
      if (CheatSceneHandler.IsDeckSizeLimitDisabled())
      {
        return true;
      }

      var enoughCards = ClientMetaGame.MetaPlayer.GetVisibleCards().Length >= PlayerConfig.DeckSize;
      var deckSize = enoughCards ? PlayerConfig.DeckSize : 1;

      return activeDeck.Count >= deckSize;
    }

    /// <summary>
    /// Generic cards are always accepted. Any other theme is accepted while GetUsedThemes reports
    /// fewer than two themes, or when the theme is already one of them. Example: with A and B used,
    /// C is rejected and A is accepted.
    /// </summary>
    public static bool AcceptsCardOfTheme(string theme)
    {
      if (theme == ThemeUtil.GetGenericTheme())
      {
        return true;
      }

      List<string> usedThemes = ThemeUtil.GetUsedThemes(activeDeck);
      return usedThemes.Count < 2 || usedThemes.Contains(theme);
    }

    /// <summary>
    /// Goes through the property setter with no bounds or wrap-around.
    /// </summary>
    public static void IncreaseActiveDeckIndex()
    {
      activeDeckIndex++;
    }

    public static void DecreaseActiveDeckIndex()
    {
      activeDeckIndex--;
    }

    /// <summary>
    /// The parameter hides the activeDeck property, so everything below works on the passed list,
    /// fills it in place and returns that same list. New cards come from the visible cards, ordered
    /// as GetCardsSorted gives them. They are limited to at most two accepted themes plus the
    /// generic theme.
    /// </summary>
    public static List<Card> GenerateRandomDeck(List<Card> activeDeck = null)
    {
      List<string> acceptedThemes = new List<string>();
      int deckSize = PlayerConfig.DeckSize;

      if (activeDeck != null)
      {
        acceptedThemes = ThemeUtil.GetUsedThemes(activeDeck);
      }
      else
      {
        activeDeck = new List<Card>();
      }

      List<Card> sortedList = GetCardsSorted(ClientMetaGame.MetaPlayer.GetVisibleCards());
      List<Card> finalCardList = new List<Card>();

      // True when the deck has null slots or fewer than DeckSize entries. False means the deck is
      // full: the themes are rolled again and every slot is replaced.
      bool cardsInActiveDeck = activeDeck.Contains(null) || activeDeck.Count < deckSize;
      // Filter cards that are already in deck
      if (cardsInActiveDeck)
      {
        sortedList = sortedList.Filter(c => !activeDeck.Contains(c)).ToList();
      }

      List<string> cardThemes = new List<string> { };
      //if 0 or 1 acceptedThemes, there's empty slots in the deck.
      if (acceptedThemes.Count < 2)
      {
        // Collects each distinct theme among the candidate cards, then removes the generic theme.
        // Random picks then fill the accepted list up to two themes, or until no themes are left.
        for (int i = 0; i < sortedList.Count; ++i)
        {
          if (!cardThemes.Contains(sortedList[i].config.theme))
          {
            cardThemes.Add(sortedList[i].config.theme);
          }
        }
        //Remove generic theme so it doesn't count as an accepted theme.
        cardThemes.Remove(ThemeUtil.GetGenericTheme());

        while (cardThemes.Count > 0 && acceptedThemes.Count < 2)
        {
          int randomIndex = UnityEngine.Random.Range(0, cardThemes.Count);
          string selectedTheme = cardThemes[randomIndex];
          acceptedThemes.Add(selectedTheme);
          cardThemes.Remove(selectedTheme);
        }
      }
      else if (acceptedThemes.Count == 2 && !cardsInActiveDeck)
      {
        // If deck is full upon pressing GenerateRandomDeck, that means RemoveThemes was clicked.
        // In this case we want to remove random themes from the active deck.
        cardThemes = ThemeUtil.GetThemes().ToList();
        // Replaces both accepted themes with two different random themes from the full theme list.
        // This needs at least two themes from ThemeUtil.GetThemes.
        for (int i = 0; i < 2; ++i)
        {
          int randomIndex = UnityEngine.Random.Range(0, cardThemes.Count);
          acceptedThemes[i] = cardThemes[randomIndex];
          cardThemes.RemoveAt(randomIndex);
        }
      }

      // Candidates are cards not already in the deck whose theme is accepted or generic.
      finalCardList = sortedList.Filter(c => !activeDeck.Contains(c) && (acceptedThemes.Contains(c.config.theme) || c.config.theme == ThemeUtil.GetGenericTheme())).ToList();

      // Only existing indices are visited, so null slots are filled and nothing is appended. When
      // the deck has room, only null slots are filled; when it is full, every slot is overwritten.
      // Each pick is removed from the candidates so no card repeats. Once the candidates run out,
      // the remaining null slots are removed, and i-- rechecks the entry that shifted into the
      // current index.
      for (int i = 0; i < activeDeck.Count; ++i)
      {
        if (finalCardList.Count > 0)
        {
          if (activeDeck[i] == null || !cardsInActiveDeck)
          {
            int randomIndex = UnityEngine.Random.Range(0, finalCardList.Count);
            Card randomCard = finalCardList[randomIndex];
            activeDeck[i] = randomCard;
            finalCardList.Remove(randomCard);
          }
        }
        else
        {
          if (activeDeck[i] == null)
          {
            activeDeck.RemoveAt(i);
            i--;
          }
        }
      }

      return activeDeck;
    }

    /// <summary>
    /// Uses the card's theme unless the card is null or generic; then it falls back to the minor
    /// theme, which is null when the deck has fewer than two themes.
    /// </summary>
    public static string GetThemeToRemove(Card card)
    {
      string theme = DeckBuilder.GetMinorThemeInDeck();
      if (card != null)
      {
        theme = card.config.theme;
        if (theme == ThemeUtil.GetGenericTheme())
        {
          theme = DeckBuilder.GetMinorThemeInDeck();
        }
      }

      return theme;
    }

    /// <summary>
    /// Zero themes give the generic theme and one theme gives that theme. Otherwise only the first
    /// two themes are compared: the theme with more cards wins, a tie goes to the higher average
    /// mana, and a full tie keeps the first theme. Example: 4 A cards and 4 B cards, with average
    /// mana 3.0 and 3.5, gives B.
    /// </summary>
    public static string GetMajorThemeInDeck()
    {
      List<string> usedThemes = ThemeUtil.GetUsedThemes(activeDeck);
      List<List<Card>> usedThemesCards = new List<List<Card>>();

      if (usedThemes.Count == 0)
      {
        return ThemeUtil.Themes.Gen.ToString();
      }
      else if (usedThemes.Count == 1)
      {
        return usedThemes[0];
      }

      for (int i = 0; i < usedThemes.Count; ++i)
      {
        usedThemesCards.Add(GetCardsByTheme(activeDeck, usedThemes[i]));
      }

      string majorTheme = usedThemes[0];

      if (usedThemesCards[0].Count < usedThemesCards[1].Count)
      {
        majorTheme = usedThemes[1];
      }
      else if (usedThemesCards[0].Count == usedThemesCards[1].Count)
      {
        float deckAverageMana1 = Utilities.GetDeckAverageMana(usedThemesCards[0]);
        float deckAverageMana2 = Utilities.GetDeckAverageMana(usedThemesCards[1]);

        if (deckAverageMana1 < deckAverageMana2)
        {
          majorTheme = usedThemes[1];
        }
      }

      return majorTheme;
    }

    /// <summary>
    /// Null with fewer than two themes; otherwise whichever of the first two themes is not the
    /// major one.
    /// </summary>
    public static string GetMinorThemeInDeck()
    {
      List<string> usedThemes = ThemeUtil.GetUsedThemes(activeDeck);

      if (usedThemes.Count < 2)
      {
        return null;
      }

      string majorTheme = GetMajorThemeInDeck();

      return usedThemes[0] == majorTheme ? usedThemes[1] : usedThemes[0];
    }

    /// <summary>
    /// Works on the meta player's stored deck, not the cached activeDeck. The card is rejected when
    /// the deck is full, when a card with the same non-empty character name is already in it, or
    /// when the card would bring in a third non-generic theme. Cards with an empty character name
    /// skip the duplicate check.
    /// </summary>
    public static void TryAddingCardToDeck(Card card)
    {
      List<Card> deck = ClientMetaGame.MetaPlayer.Deck;

      // No space left, return.
      if (deck.Count >= PlayerConfig.DeckSize)
      {
        return;
      }

      // Check if character exists already
      var cardsInDeck = new HashSet<string>();
      foreach (var c in deck)
      {
        cardsInDeck.Add(c.characterName);
      }

      var cardName = card.characterName;
      if (!string.IsNullOrEmpty(cardName) && cardsInDeck.Contains(cardName))
      {
        // Card already exists, cannot add
        return;
      }

      // Check if this card would leave us with 3 themes
      if (card.config.theme != ThemeUtil.GetGenericTheme())
      {
        List<string> usedThemes = ThemeUtil.GetUsedThemes(deck);
        if (usedThemes.Count >= 2 && !usedThemes.Contains(card.config.theme))
        {
          return;
        }
      }

      // Both messages are sent only after a successful add; listeners such as
      // DeckBuilderButtonState recheck their state on the first one.
      deck.Add(card);
      Messenger.Broadcast("ActiveDeckModified");
      Messenger.Broadcast("DeckSaved");
    }
  }
}
