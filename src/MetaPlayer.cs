/*
 * Holds a player's meta-game state: owned cards, numbered decks, active gear, avatar pieces and
 * their colors, skin color, gender, experience, level data and buildings. It converts that state
 * to and from FullSerializer fsData. Construction seeds default avatar pieces and subscribes to
 * the "GearSelected" message, so gear picked elsewhere is merged into ActiveGear. FromJSON
 * rebuilds the state in a fixed order: cards first, because deck ids are resolved against owned
 * cards. The gear and avatar customization dictionaries are created on first use by their getters
 * and setters when parsing has not already built them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class MetaPlayer
	{
		/// <summary>
		/// Maps a gear item id to its chosen colors. It can be null until ParseGearCustomization or
		/// one of the customization accessors creates it.
		/// </summary>
		public Dictionary<ItemId, GearCustomizationData> gearCustomizationData;
		/// <summary>
		/// Maps an avatar slot to the color item chosen for it. It is created on demand by the
		/// accessors below, or rebuilt by ParseAvatarCustomization.
		/// </summary>
		public Dictionary<GearType, ItemId> avatarPieceColorCustomization;

		/// <summary>
		/// Decks keyed by index. Index 0 is the one exposed through Deck and used for
		/// serialization.
		/// </summary>
		protected Dictionary<int, List<Card>> _decks = new Dictionary<int, List<Card>>();

		/// <summary>
		/// Cache filled by GetHeroWeaponPowerCard. Once set, it is returned without looking at
		/// ActiveGear again.
		/// </summary>
		private Card _heroWeaponPowerCard;

		public string name = string.Empty;
		public static readonly Color defaultSkinColor = ColorTool.ColorFromHex(0xFFE1C4u, true);

		public Color skinColor;

		public Gender gender;

		private PlayerExperience playerExperience = new PlayerExperience();

		public Dictionary<int, LevelMetaData> levelData = new Dictionary<int, LevelMetaData>();

		public FreeCardPack freeCardPack = new FreeCardPack();

		public RewardedAdsData rewardedAdsData = new RewardedAdsData();

		public InGameNewsData inGameNewsData = new InGameNewsData();

		public bool avatarCustomized;

		public BattleMetaData activeBattleData;

		/// <summary>
		/// Starts with empty gear and one avatar piece for every default-gear entry that is not
		/// ItemId.None. It leaves no deck at index 0, so Deck throws KeyNotFoundException until
		/// SetDeck(0, ...) or FromJSON runs.
		/// </summary>
		public MetaPlayer()
		{
			ActiveGear = new List<GearConfig>();
			AvatarCustomization = new List<AvatarPieceConfig>();

			foreach (var configId in HeroEquippableItemConfig.defaultGear.Values)
			{
				if (configId != ItemId.None)
				{
					AvatarCustomization.Add(HeroEquippableItemConfigs.GetEquippableItemConfig(configId) as AvatarPieceConfig);
				}
			}

			skinColor = defaultSkinColor;
			// Registers GearSelected with the messenger, so every "GearSelected" broadcast updates
			// this instance's ActiveGear.
			Messenger<GearConfig>.AddListener("GearSelected", GearSelected);
		}

		public MetaPlayer(IEnumerable<CardSerializedData> cards, IEnumerable<int> deck)
			: this()
		{
			// Cards whose serialized data yields a null card are dropped. The deck is then built
			// only from cards that survived this step.
			Cards = cards.Select(card => card.getCard()).Where(card => card != null).ToList();
			SetDeck(0, LoadDeck(deck));
		}

		/// <summary>
		/// Wraps each bare card id in a CardSerializedData with only cardId set, then defers to the
		/// constructor above.
		/// </summary>
		public MetaPlayer(IEnumerable<int> cards, IEnumerable<int> deck)
			: this(cards.Select(cardId => { var c = new CardSerializedData(); c.cardId = cardId; return c; }), deck)
		{
		}

		virtual public List<Card> Deck
		{
			// Indexes the dictionary directly, so reading Deck before deck 0 exists throws instead
			// of returning null. Use GetDeck(0) to get null instead.
			get { return _decks[0]; }
		}

		public List<Card> Cards { get; protected set; }

		public List<BuildingData> buildings { get; protected set; }

		/// <summary>
		///  Currently active gear for the player.
		/// </summary>
		public List<GearConfig> ActiveGear { get; protected set; }

		public List<AvatarPieceConfig> AvatarCustomization { get; protected set; }

		//inherited from player in networking game.
		virtual public int Experience
		{
			get { return playerExperience.collectedExperience; }
			set { playerExperience.collectedExperience = value; }
		}

		public int Level
		{
			// Derived from Experience on every read. PlayerExperience.GetLevel maps the experience
			// total to a level, and no level is stored.
			get { return PlayerExperience.GetLevel(Experience); }
		}

		/// <summary>
		/// Replaces the avatar lists and dictionaries with the given references, not copies. It
		/// then adds a default piece for any slot the supplied list lacks, which changes the
		/// caller's list.
		/// </summary>
		public void SetupFromAvatarData(List<AvatarPieceConfig> customization, Dictionary<GearType, ItemId> avatarPieceColors, Color skinColor, Gender gender, List<GearConfig> activeGear)
		{
			AvatarCustomization = customization;
			avatarPieceColorCustomization = avatarPieceColors;
			this.skinColor = skinColor;
			this.gender = gender;

			ActiveGear = activeGear;

			EnsureDefaultAvatarPiecesAdded();
		}

		/// <summary>
		/// For each avatar slot with no piece, adds the default piece unless that slot's default is
		/// ItemId.None. Slots that already have a piece are never changed. For example, if a hair
		/// piece is present but there is no face piece, only a face default is added.
		/// </summary>
		public void EnsureDefaultAvatarPiecesAdded()
		{
			foreach (var aPieceType in AvatarPieceConfig.Types)
			{
				var avatarPieceType = aPieceType;
				var piece = AvatarCustomization.FirstOrDefault(p => p.slot == avatarPieceType);
				if (piece == null)
				{
					var defaultPieceId = HeroEquippableItemConfig.defaultGear[avatarPieceType];

					if (defaultPieceId != ItemId.None)
					{
						AvatarCustomization.Add(HeroEquippableItemConfigs.GetEquippableItemConfig(defaultPieceId) as AvatarPieceConfig);
					}
				}
			}
		}

		public void FromJSON(string json)
		{
			FromJSON(fsJsonParser.Parse(json));
		}

		virtual public void FromJSON(fsData json)
		{
			var dict = json.AsDictionary;
			// Must come before the deck is loaded, because LoadDeck looks up ids through FindCard
			// on Cards. A missing "Cards" key throws, while a missing "Deck" key gives an empty
			// deck.
			Cards = LoadCards(dict["Cards"].AsList);

			SetDeck(0, dict.ContainsKey("Deck") ? LoadDeck(dict["Deck"].AsList) : new List<Card>());

			var activeGearList = JSONUtils.ParseArray("ActiveGear", dict, new List<fsData>());
			ActiveGear.Clear();
			// Each id is resolved through the item registry. It is kept only if the config's
			// runtime type is exactly GearConfig, so subclasses and unknown ids are filtered out.
			// The stored object is the ShallowClone result, not the registry instance.
			ActiveGear.AddRange(
				activeGearList.Select(
					data =>
					{
						var result = HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)(int)data.AsInt64);
						if (result != null && result.GetType() == typeof(GearConfig))
						{
							return (GearConfig)result.ShallowClone();
						}


						return null;
					})
					.Filter(x => x != null));

			var activeAvatarPieceList = JSONUtils.ParseArray("ActiveAvatarPieces", dict, new List<fsData>());

			AvatarCustomization.Clear();
			// Same filtering as the gear list above, but the runtime type must be exactly
			// AvatarPieceConfig.
			AvatarCustomization.AddRange(activeAvatarPieceList.Select(
					data =>
					{
						var result = HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)(int)data.AsInt64);
						if (result != null && result.GetType() == typeof(AvatarPieceConfig))
						{
							return (AvatarPieceConfig)result.ShallowClone();
						}
						
						return null;
					})
					.Filter(x => x != null));

			// Runs after the saved pieces are loaded, so slots the save lacked still get their
			// defaults.
			EnsureDefaultAvatarPiecesAdded();

			ParseGearCustomization(dict);
			ParseAvatarCustomization(dict);

			// Buildings are not read from the JSON. They are rebuilt from the building configs on
			// every load.
			buildings = LoadBuildings();

			playerExperience.FromJSON(dict);
			gender = JSONUtils.ParseEnum<Gender>("Gender", dict, Gender.Male);
			// A missing "Gender" falls back to Male. A missing "SkinColor" falls back to the hex
			// form of defaultSkinColor, which parses back to the default color.
			skinColor = ColorTool.ColorFromHex(JSONUtils.ParseString("SkinColor", dict, ColorTool.ColorToHex(defaultSkinColor, true)));
		}

		public string ToJSONString()
		{
			string result = fsJsonPrinter.PrettyJson(ToJSON());
			Debug.Log("Serialized player metadata: " + result);
			return result;
		}

		/// <summary>
		/// Writes "Deck" as a list of card ids. It writes "Cards" as dictionaries built from the
		/// deck, with Id, plus TechTreeBits and StarLevel when a card has a tech tree. These are
		/// the keys LoadCards reads.
		/// </summary>
		public fsData ToJSON()
		{
			var result = fsData.CreateDictionary();
			var deckList = fsData.CreateList();
			deckList.AsList.AddRange(Deck.Select(card => new fsData(card.config.Id)));
			result.AsDictionary["Deck"] = deckList;

			var cardList = fsData.CreateList();
			cardList.AsList.AddRange(
				Deck.Select(card =>
				{
					fsData dict = fsData.CreateDictionary();
					dict.AsDictionary["Id"] = new fsData(card.config.Id);
					if (card.techTree != null)
					{
						dict.AsDictionary["TechTreeBits"] = new fsData(card.techTree.GetBits());
						dict.AsDictionary["StarLevel"] = new fsData(card.techTree.starLevel);
					}
					
					return dict;
				}));
			result.AsDictionary["Cards"] = cardList;

			var gearIdList = fsData.CreateList();
			gearIdList.AsList.AddRange(ActiveGear.Select(gear => new fsData((int)gear.itemId)));
			result.AsDictionary["ActiveGear"] = gearIdList;

			result.AsDictionary["Gender"] = new fsData(gender.ToString());
			result.AsDictionary["SkinColor"] = new fsData(ColorTool.ColorToHex(skinColor, true));

			var gearCustomizationList = fsData.CreateList();
			// Only customization entries whose item is currently active are written. For example,
			// with entries for items 5 and 9 and only item 5 in ActiveGear, one entry is saved. A
			// null dictionary is treated as empty.
			gearCustomizationList.AsList.AddRange((gearCustomizationData ?? new Dictionary<ItemId, GearCustomizationData>())
				.Filter(customEntry => ActiveGear.Select(gear => gear.itemId).Contains(customEntry.Key))
				.Select(customEntry =>
				{
					var customDict = fsData.CreateDictionary();
					customDict.AsDictionary["Id"] = new fsData((int)customEntry.Key);
					customDict.AsDictionary["ColorA"] = new fsData((int)customEntry.Value.colorAItemId);
					customDict.AsDictionary["ColorB"] = new fsData((int)customEntry.Value.colorBItemId);
					return customDict;
				})
			);
			result.AsDictionary["GearCustomization"] = gearCustomizationList;

			var avatarCustomizationList = fsData.CreateList();
			avatarCustomizationList.AsList.AddRange(AvatarCustomization.Select(p => new fsData((int)p.itemId)));
			result.AsDictionary["ActiveAvatarPieces"] = avatarCustomizationList;


			var avatarPieceColorCustomizationList = fsData.CreateList();
			// Each slot is written as {"Id": slot, "ColorA": color item}, which is the shape
			// ParseAvatarCustomization reads back.
			avatarPieceColorCustomizationList.AsList.AddRange((avatarPieceColorCustomization ?? new Dictionary<GearType, ItemId>())
				.Select(customEntry =>
				{
					var customDict = fsData.CreateDictionary();
					customDict.AsDictionary["Id"] = new fsData((int)customEntry.Key);
					customDict.AsDictionary["ColorA"] = new fsData((int)customEntry.Value);
					return customDict;
				})
			);
			result.AsDictionary["ActiveAvatarCustomization"] = avatarPieceColorCustomizationList;

			// Written as a bare number under "PlayerExperience". On load it is read by
			// playerExperience.FromJSON from the whole dictionary.
			result.AsDictionary["PlayerExperience"] = new fsData(Experience);

			return result;
		}

		private void ParseGearCustomization(Dictionary<string, fsData> dict)
		{
			// Always replaced, so a save without "GearCustomization" clears earlier customization.
			gearCustomizationData = new Dictionary<ItemId, GearCustomizationData>();

			if (dict.ContainsKey("GearCustomization") && dict["GearCustomization"].IsList)
			{
				var gearCustomList = dict["GearCustomization"].AsList;
				foreach (var entry in gearCustomList)
				{
					var entryDict = entry.IsDictionary ? entry.AsDictionary : null;
					if (entryDict == null)
						continue;
					// Entries that are not dictionaries or have no "Id" are skipped. A repeated Id
					// makes Dictionary.Add throw ArgumentException.
					var id = JSONUtils.ParseInt("Id", entryDict, -1);

					if (id == -1)
						continue;
					
					gearCustomizationData.Add((ItemId)id, new GearCustomizationData(entryDict, (ItemId)id));
				}
			}
		}

		private void ParseAvatarCustomization(Dictionary<string, fsData> dict)
		{
			// Always reset, as in ParseGearCustomization.
			avatarPieceColorCustomization = new Dictionary<GearType, ItemId>();

			if (dict.ContainsKey("ActiveAvatarCustomization") && dict["ActiveAvatarCustomization"].IsList)
			{
				var gearCustomList = dict["ActiveAvatarCustomization"].AsList;
				foreach (var entry in gearCustomList)
				{
					var entryDict = entry.IsDictionary ? entry.AsDictionary : null;
					if (entryDict == null)
						continue;
					var id = JSONUtils.ParseInt("Id", entryDict, -1);

					if (id == -1)
						continue;

					// A missing "ColorA" is stored as (ItemId)(-1), not skipped. A repeated slot
					// Id throws on Add.
					var colorA = JSONUtils.ParseInt("ColorA", entryDict, -1);

					avatarPieceColorCustomization.Add((GearType)id, (ItemId)colorA);
				}
			}
		}

		/// <summary>
		/// Assigns the other player's lists and dictionaries by reference, so later edits on either
		/// player are visible to both. Cards, decks, gender and buildings are not copied.
		/// </summary>
		public void CopyDataFrom(MetaPlayer from)
		{
			SetActiveGear(from.ActiveGear);

			AvatarCustomization = from.AvatarCustomization;
			avatarPieceColorCustomization = from.avatarPieceColorCustomization;

			skinColor = from.skinColor;
			gearCustomizationData = from.gearCustomizationData;
			Experience = from.Experience;

			EnsureDefaultAvatarPiecesAdded();
		}

		/// <summary>
		/// Stores the given list itself. GearSelected later adds to and removes from that same
		/// list.
		/// </summary>
		public void SetActiveGear(List<GearConfig> gear)
		{
			ActiveGear = gear;
		}

		/// <summary>
		/// Sums stickered slots across the deck, skipping cards without a tech tree. For example, a
		/// deck with 2, 0 and 3 stickered slots gives 5.
		/// </summary>
		public int GetDeckStickerAmount()
		{
			var size = 0;

			foreach (var card in Deck)
			{
				if (card.techTree != null)
				{
					size += card.techTree.GetNumStickeredSlots();
				}
			}

			return size;
		}

		public Card FindCard(int cardId)
		{
			// Returns the first owned card with that config id, or null.
			return Cards.FirstOrDefault(card => card.config.Id == cardId);
		}

		public Card FindCardByNameKey(string cardId)
		{
			return Cards.FirstOrDefault(card => card.config.NameKey.Equals(cardId));
		}

		public BuildingData FindBuildingByNameKey(string buildingNameKey)
		{
			// Returns null when no buildings are loaded yet. Buildings are only set by FromJSON.
			if(buildings != null)
			{
				return buildings.FirstOrDefault(building => building.config.nameKey.Equals(buildingNameKey));
			}
			return null;
		}

		public Card FindCardFromDeckByNameKey(string cardNameKey)
		{
			return Deck.FirstOrDefault(card => card.config.NameKey.Equals(cardNameKey));
		}

		public Card FindCardFromDeck(int cardId)
		{
			return Deck.FirstOrDefault(card => card.config.Id.Equals(cardId));
		}

		public bool HasCard(string cardId)
		{
			return FindCardByNameKey(cardId) != null;
		}

		public bool HasCard(int cardId)
		{
			return FindCard(cardId) != null;
		}

		public bool HasCardInDeck(int cardId)
		{
			return FindCardFromDeck(cardId) != null;
		}

		public Card[] GetVisibleCards()
		{
			// Keeps only cards whose config is marked Visible.
			return Cards.Filter(card => card.config.Visible).ToArray();
		}

		public Card[] GetCardsForGearUsable(List<GearConfig> gear, bool usable)
		{
			var themes = GearTool.GetAcceptedThemes(gear);

			// When usable is true, keeps visible cards whose theme the gear accepts. When it is
			// false, keeps visible cards whose theme it does not accept. Each visible card lands
			// in exactly one of the two results.
			return Cards.Filter(card => card.config.Visible && themes.Contains(card.config.theme) == usable).ToArray();
		}

		/// <summary>
		/// If gear with the same nameKey is already active, nothing changes. Otherwise any gear in
		/// the same slot is removed and announced with "GearDeselected" before the new gear is
		/// added, which keeps at most one gear per slot.
		/// </summary>
		private void GearSelected(GearConfig config)
		{
			var previous = ActiveGear.Find(g => g.nameKey == config.nameKey);
			if (previous == null)
			{
				// Remove active gear in the same slot, if any
				var currentInSlot = ActiveGear.Find(g => g.slot == config.slot);
				if (currentInSlot != null)
				{
					ActiveGear.Remove(currentInSlot);
					Messenger<GearConfig>.Broadcast("GearDeselected", currentInSlot);
				}

				ActiveGear.Add(config);
			}
		}

		public GearConfig GetActiveGearForSlot(GearType type)
		{
			return ActiveGear.Find(g => g.slot == type);
		}

		/// <summary>
		/// When the slot has no piece, the first registered config for that slot is used and added
		/// to AvatarCustomization, so later calls return the same piece. Indexing [0] throws if the
		/// slot has no configs.
		/// </summary>
		public AvatarPieceConfig GetActiveAvatarCustomizationForSlot(GearType type)
		{
			var gearPiece = AvatarCustomization.Find(g => g.slot == type);

			if (gearPiece == null)
			{
				// if nothing is specified use default
				gearPiece = HeroEquippableItemConfigs.GetEquippableItemConfigs(type)[0] as AvatarPieceConfig;

				AvatarCustomization.Add(gearPiece);
			}

			return gearPiece;
		}

		private List<BuildingData> LoadBuildings()
		{
			// Assigns the field as well as returning the list, so buildings is already set when
			// the caller's assignment runs.
			buildings = new List<BuildingData>();
			var buildingsConfigs = BuildingConfigs.GetBuidlingsConfigs();
			foreach (var building in buildingsConfigs)
			{
				buildings.Add(new BuildingData(building.Value));
			}
			return buildings;
		}

		private List<Card> LoadCards(List<fsData> list)
		{
			var result = new List<Card>();
			foreach (var entry in list)
			{
				// Missing StarLevel, Id or TechTreeBits default to 0. Cards that getCard cannot
				// build are dropped. The raw entry is then handed to ApplyOverrides for any extra
				// per-card fields.
				var data = entry.AsDictionary;
				var card =
					new CardSerializedData
					{
						starLevel = JSONUtils.ParseInt("StarLevel", data, 0),
						cardId = JSONUtils.ParseInt("Id", data, 0),
						techTreeBits = JSONUtils.ParseLong("TechTreeBits", data, 0L),

					};

				var realCard = card.getCard();
				if (realCard != null)
				{
					realCard.ApplyOverrides(entry);
					result.Add(realCard);
				}
			}

			return result;
		}


		private List<Card> LoadDeck(List<fsData> list)
		{
			return LoadDeck(list.Select(entry => (int)entry.AsInt64));
		}
		private List<Card> LoadDeck(IEnumerable<int> list)
		{
			// Each id is resolved against Cards. Ids the player does not own are logged and left
			// out. A repeated id yields the same Card instance twice.
			return list.Select(entry =>
			{
				var card = FindCard(entry);
				if (card == null)
				{
					Debug.LogError("The player doesn't own the card: " + entry);
				}

				return card;
			}).Where(card => card != null).ToList();
		}

		/// <summary>
		/// Gets the gear customization data by local gear config id, i.e. gear_dragon_4
		/// </summary>
		/// <returns>The gear customization data.</returns>
		/// <param name="gearId">Gear identifier.</param>
		public GearCustomizationData GetGearCustomizationData(string gearId)
		{
			// Resolves a config name to its item id and throws on unknown names, then delegates to
			// the item-id overload.
			var config  = HeroEquippableItemConfigs.GetEquippableItemConfig(gearId);
			if (config == null)
			{
				throw new Exception("Unknown gear config: " + gearId);
			}
			var gearItemId = config.itemId;
			return GetGearCustomizationData(gearItemId);
		}

		/// <summary>
		/// Gets the gear customization data by item id.
		/// </summary>
		/// <returns>The gear customization data.</returns>
		/// <param name="id">Identifier.</param>
		public GearCustomizationData GetGearCustomizationData(ItemId id)
		{
			if (gearCustomizationData == null)
				gearCustomizationData = new Dictionary<ItemId, GearCustomizationData>();
			GearCustomizationData result;
			// On a miss, creates and stores a new GearCustomizationData, so repeated calls return
			// the same object and changes to it persist.
			if (!gearCustomizationData.TryGetValue(id, out result))
			{
				result = new GearCustomizationData(id);
				gearCustomizationData.Add(id, result);
			}
			return result;
		}

		public ItemId GetAvatarPieceColorCustomization(GearType piece)
		{
			if (avatarPieceColorCustomization == null)
				avatarPieceColorCustomization = new Dictionary<GearType, ItemId>();

			ItemId color;
			// On a miss, records ItemId.None for the slot. It returns the default ItemId value
			// that TryGetValue leaves in color.
			if (!avatarPieceColorCustomization.TryGetValue(piece, out color))
			{
				avatarPieceColorCustomization[piece] = ItemId.None;
			}

			return color;
		}

		public void SetAvatarPieceColorCustomization(GearType piece, ItemId color)
		{
			if (avatarPieceColorCustomization == null)
				avatarPieceColorCustomization = new Dictionary<GearType, ItemId>();

			// Overwrites any existing color for the slot.
			avatarPieceColorCustomization[piece] = color;
		}

		/// <summary>
		/// Sets the gear customization data by local config id, i.e. "gear_dragon_4"
		/// </summary>
		/// <param name="gearId">Gear identifier.</param>
		/// <param name="data">Data.</param>
		public void SetGearCustomizationData(string gearId, GearCustomizationData data)
		{
			var config = HeroEquippableItemConfigs.GetEquippableItemConfig(gearId);
			if (config == null)
			{
				throw new Exception("Unknown gear config: " + gearId);
			}
			var gearItemId = config.itemId;
			SetGearCustomizationData(gearItemId, data);


		}

		/// <summary>
		/// Sets the gear customization data by item id.
		/// </summary>
		/// <param name="gearItemId">Gear identifier.</param>
		/// <param name="data">Data.</param>
		public void SetGearCustomizationData(ItemId gearItemId, GearCustomizationData data)
		{
			if (gearCustomizationData == null)
				gearCustomizationData = new Dictionary<ItemId, GearCustomizationData>();

			// Indexer assignment replaces an existing entry instead of throwing.
			gearCustomizationData[gearItemId] = data;
		}

		public LevelMetaData GetLevelData(int levelId)
		{
			// Creates an empty LevelMetaData on first request, so callers always get a stored,
			// mutable entry.
			if (!levelData.ContainsKey(levelId))
			{
				levelData.Add(levelId, new LevelMetaData());
			}

			return levelData[levelId];
		}

		public Card GetHeroWeaponPowerCard()
		{
			if (_heroWeaponPowerCard != null)
			{
				return _heroWeaponPowerCard;
			}

			if (ActiveGear == null)
			{
				Debug.LogError("Attempted to get the hero weapon power, but the active gear has not yet been loaded.");
			}
			else
			{
				// Uses the first weapon-slot gear that has a weapon and builds a card from its
				// weaponPowerCardId. If no such gear exists, the cache stays null and the search
				// runs again on the next call.
				var gearWeapons = ActiveGear.Filter(x => x.slot == GearType.Weapon);

				foreach (var gearConfig in gearWeapons)
				{
					if (gearConfig.weapon != null)
					{
						var id = gearConfig.weaponPowerCardId;
						var config = CardConfigs.GetCardById(id);
						_heroWeaponPowerCard = new Card(config);
						break;
					}
				}
			}

			return _heroWeaponPowerCard;
		}

		virtual public int GetMaxEpisodeCompleted()
		{
			return 0;
		}

		virtual protected List<Card> GetActiveDeck()
		{
			return _decks[0];
		}

		public List<Card> GetDeck(int index)
		{
			// Returns null for an index with no deck, unlike Deck, which throws.
			if (_decks.ContainsKey(index))
				return _decks[index];

			return null;
		}

		public void SetDeck(int index, List<Card> deck)
		{
			// Adds the deck at a new index or replaces the one already stored there.
			if (_decks.ContainsKey(index))
				_decks[index] = deck;
			else
				_decks.Add(index, deck);
		}
	}
}
