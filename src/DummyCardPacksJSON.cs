/*
 * Holds a constant JSON text with one "Default" card pack whose "Cards" array lists card names as
 * plain strings.
 */
using UnityEngine;

public class DummyCardPacksJSON
{
    public const string CardPacks = @"{
			""Default"":
			{
				""Cards"": [""Cartman"",""Ninja Token"",""Stan the Great"",""Poseidon Stan"",""Sharon"",""Astronaut Butters"",""Randy"",""Paladin Butters"",""Jesus"",""Tron Stan"",""Deckhand Butters"",""Tweek The Kid"",""Pocahontas Randy"",""Grand Wizard Cartman"",""Mage Craig"",""Lady McCormick"",""Fireball""]
			}
		}";
}
