/*
 * Loads card packs from one JSON object whose keys are pack names and whose values hold a Cards
 * array of card id strings. Each key becomes one CardPackConfig in the static cardPacks list.
 */
using System.Collections.Generic;
using FullSerializer;


namespace PrivoTro.DragonFire
{
public class CardPackConfig {
    private List<string> cardsList;
    public string name;

    public List<string> cards { get { return cardsList; } }

    public CardPackConfig(string name, fsData jsonData) {
        cardsList = new List<string>();
        this.name = name;
        var dict = jsonData.AsDictionary;
        var cardsJSON = dict["Cards"].AsList;
        foreach (var cardJSON in cardsJSON) {
            var cardId = cardJSON.AsString;
            cards.Add(cardId);
        }
    }
}

public static class CardPackConfigs {
    public static  List<CardPackConfig> cardPacks { get; private set; }

    /// <summary>
    /// Empties the list but keeps it. Before the first FromJSON call cardPacks is null and nothing
    /// is done.
    /// </summary>
    public static void ClearConfig() {
        if (cardPacks != null)
            cardPacks.Clear();
    }

    public static void FromJSON(string jsonAsString) {
        fsData json = fsJsonParser.Parse(jsonAsString);
        // Each call replaces the list, dropping any earlier packs.
        cardPacks = new List<CardPackConfig>();
        var dict = json.AsDictionary;
        foreach (var item in dict) {
            var config = new CardPackConfig(item.Key, item.Value);
            cardPacks.Add(config);
        }
    }
}
}
