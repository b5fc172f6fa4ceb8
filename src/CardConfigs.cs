/*
 * Builds card definitions from parsed JSON and keeps them in a static registry keyed by name key.
 * Each CardConfig constructor reads one card's dictionary and derives image and material names.
 * For characters it then adds an implicit spawn power, and for every card it parses the listed
 * powers, targeting and unlock requirements. Lazy properties cache derived names, the collider
 * radius and stat variables on first use. Formation helpers place a mob's units on a ring around
 * the cast point, and asset-gathering methods walk powers recursively through referenced cards to
 * collect ingame assets and sound banks. CardConfigs fills the registry from the catalog, from
 * JSON or from an existing dictionary, and answers lookups by name or Id.
 */
namespace PrivoTro.DragonFire {

	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using PrivoTro.DragonFire.PowerSystem;

	using FullSerializer;

	[System.Serializable]
	public class CardConfig : IComparable<CardConfig> {

		/// <summary>
		/// Suffix appended to the trimmed image name in thumbnailName.
		/// </summary>
		private const string thumbnailEnding = "Thumb";
		public readonly int Id;
		public readonly bool Visible;
		public readonly string NameKey;
		public readonly string DescriptionKey;
		public readonly string Image;
		public readonly string ImageLowRes;
		public readonly string ImageSimplified;
		public readonly string Material;
		public readonly string MaterialLowRes;
		public readonly string MaterialSimplified;
		public readonly string Frame;
		public readonly int ManaCost;
		public readonly CardType Type;
		public readonly string theme;
		public readonly bool finalized;
		public readonly string Ingame;
		public readonly string OASISNameOverride;
		public readonly string OASISDescOverride;
		public readonly bool canCastOnLava;
		public readonly CardCastArea castArea;
		public readonly string[] mobUnits;
		public Targeting Targeting;
		public CardUnlockRequirements requirements;
		
		public readonly string CardUIId;
		public readonly string[] IngameAssets;
		public readonly string[] UIAssets;
		public readonly int rarityLevel;
		public readonly bool foiled;
		public readonly int additionalStickers;
		public readonly TechTreeConfig TechTreeConfig;
		/// <summary>
		/// Null unless the JSON has a non-null CharacterType; className, isBoss and the sound bank
		/// properties treat a null value as a card without a character.
		/// </summary>
		public readonly CharacterConfig CharacterConfig;

		/// <summary>
		/// For characters the spawn power from AddImplicitSpawnEffect comes first, followed by the
		/// entries of Pows.
		/// </summary>
		public readonly List<Power> powers;
		private string _characterName;
		private string _thumbnailName;
		private CardStatConfigs _variables;

		public CardConfig(fsData json){
			var dict = json.AsDictionary;
			Type = JSONUtils.ParseEnum<CardType>("Type", dict, CardType.Character);
			// Visible, rarityLevel and additionalStickers are set before parsing because each
			// Parse call below passes the field's current value as its fallback; the other fields
			// still hold 0, null or false at that point.
			additionalStickers = 0;
			rarityLevel = 0;
			Visible = true;
			powers = new List<Power>();

			Id = JSONUtils.ParseInt("Id", dict, Id);
			NameKey = JSONUtils.ParseString("NameKey", dict, NameKey);
			// A missing Id falls back to the name key's hash code, so lookups by Id can still find
			// the card.
			if(Id == 0) {
				Id = NameKey.GetHashCode();
				Debug.LogWarning("Card " + NameKey + " has no Id");
			}
			DescriptionKey = JSONUtils.ParseString("DescriptionKey", dict, DescriptionKey);

			// Derived names for Image "DragonCard": simplified "DragonCardSimplifiedFrame",
			// detailed "DragonCardDetailedFrame", low-res "DragonCardDetailedFrameLowRes". Each
			// material swaps "Card" for "CardMaterial", giving "DragonCardMaterialDetailedFrame".
			// ImageSimplified must be built before Image gets its suffix.
			Image = JSONUtils.ParseString("Image", dict, Image);
			ImageSimplified = Image + "SimplifiedFrame";
			Image += "DetailedFrame";
			ImageLowRes = Image + "LowRes";
			Material = Image.Replace("Card", "CardMaterial");
			MaterialSimplified = ImageSimplified.Replace("Card", "CardMaterial");
			MaterialLowRes = ImageLowRes.Replace("Card", "CardMaterial");
			Ingame = JSONUtils.ParseString("Ingame", dict, null);
			ManaCost = JSONUtils.ParseInt("ManaCost", dict, ManaCost);
			mobUnits = JSONUtils.ToArray<string>("MobUnits", dict, mobUnits);
			castArea = JSONUtils.ParseEnum<CardCastArea>("CastArea", dict, CardCastArea.OwnSide);
			canCastOnLava = JSONUtils.ParseBool("CanCastOnLava", dict, false);

			// The hero card always uses HeroCardUI, whatever its CardUI entry says; the name check
			// ignores case.
			if (NameKey.ToLower().Equals("hero")) {
				CardUIId = "HeroCardUI";
			} else {
				CardUIId = JSONUtils.ParseString("CardUI", dict, CardUIId);
			}

			Visible = JSONUtils.ParseBool("Visible", dict, Visible);

			theme = JSONUtils.ParseString("Theme", dict, theme);
			Frame = JSONUtils.ParseString("Frame", dict, Frame);
			IngameAssets = JSONUtils.ToArray<string>("IngameAssets", dict, IngameAssets);
			UIAssets = JSONUtils.ToArray<string>("UIAssets", dict, UIAssets);
			rarityLevel = JSONUtils.ParseInt("Rarity", dict, rarityLevel);
			additionalStickers = JSONUtils.ParseInt("AdditionalStickers", dict, additionalStickers);
			
			finalized = JSONUtils.ParseBool("Finalized", dict, false);
			// CharacterConfig receives this partly built object, so it can only rely on fields
			// assigned above this line.
			CharacterConfig =
				dict.ContainsKey("CharacterType") &&
				dict["CharacterType"].Type != fsDataType.Null ?
				new CharacterConfig(json, this) :
				null;

			OASISDescOverride = JSONUtils.ParseString("OasisDescOverride", dict, null);
			OASISNameOverride = JSONUtils.ParseString("OasisNameOverride", dict, null);
			// TechTreeConfig stays null unless one of the two tech tree keys is present.
			if(dict.ContainsKey("TechTree") || dict.ContainsKey("TechTree2")) {
				TechTreeConfig = new TechTreeConfig(dict, this);
			}

			// This runs before Pows is read, so for characters the implicit spawn power is
			// powers[0]; hasPower depends on this by requiring more than one power.
			if(Type == CardType.Character){
				AddImplicitSpawnEffect();
			}
			// One try spans the whole loop: a power that throws stops parsing of the rest, while
			// powers already added stay.
			if (dict.ContainsKey("Pows") && dict["Pows"].IsList) {
				List<fsData> pows = dict["Pows"].AsList;
				try {
					foreach (fsData powJson in pows) {
						Power p = new Power(powJson);
						powers.Add(p);
					}
				} catch (Exception e) {
					Debug.LogError("Unable to parse a power for card " + NameKey + " because " + e);
				}
			}
			// Both run last; in this constructor Targeting and requirements are still null, so
			// each builds a new instance.
			ParseTargeting(dict);
			ParseRequirements(dict);
		}
		#region Properties
		/// <summary>
		/// Main unit plus any mob units, e.g. two MobUnits give 3.
		/// </summary>
		public int unitCount {
			get {
				return (mobUnits == null ? 0 : mobUnits.Length) + 1;
			}
		}

		/// <summary>
		/// Index 0, negative and out-of-range indices all return the main Ingame asset; 1 to
		/// unitCount - 1 map to mobUnits[index - 1].
		/// </summary>
		public string GetIngameAsset(int index) {
			if(index > 0 && index < unitCount) {
				return mobUnits[index - 1];
			}
			return Ingame;
		}
		
		/// <summary>
		/// Null when Ingame is empty; otherwise the first element of Ingame's camel-case split,
		/// cached after the first call.
		/// </summary>
		public string characterName {
			get {
				if(string.IsNullOrEmpty(Ingame)) {
					return null;
				}
				if(string.IsNullOrEmpty(_characterName)) {
					_characterName = Ingame.SplitCamelCaseIntoArray()[0];
				}
				return _characterName;
			}
		}

		/// <summary>
		/// Strips the 17-character "CardDetailedFrame" tail and appends Thumb, so
		/// "DragonCardDetailedFrame" becomes "DragonThumb". An image not longer than that tail
		/// leaves the name null, and the null check then repeats the work on every call.
		/// </summary>
		public string thumbnailName {
			get {
				if(_thumbnailName == null) {
					var thumbLen = "CardDetailedFrame".Length;
					if(Image.Length > thumbLen) {
						_thumbnailName = Image.Remove(Image.Length - thumbLen) + thumbnailEnding;
					}
				}
				return _thumbnailName;
			}
		}

		public string rarityName {
			get {
				return CardItemUtil.GetRarity(rarityLevel);
			}
		}

		/// <summary>
		/// Artillery is reported as Ranged; every other character type uses its enum name.
		/// </summary>
		public string className {
			get {
				if(CharacterConfig == null) return "Spell";// Spells don't have a class...
				switch(CharacterConfig.CharacterType) {
					case CharacterType.Artillery:
						return CharacterType.Ranged.ToString();
				}
				return CharacterConfig.CharacterType.ToString();
			}
		}

		/// <summary>
		/// Looks up a key such as DF_CARD_CLASS_SPELL or DF_CARD_CLASS_RANGED.
		/// </summary>
		public string classNameText {
			get {
				return LocalizationManager.Instance.GetText("DF_CARD_CLASS_" + className.ToUpper());
			}
		}

		public bool isBoss {
			get {
				return CharacterConfig != null && CharacterConfig.Tags.Contains("Boss");
			}
		}

		/// <summary>
		/// Empty for cards without CharacterConfig; the SoundBank_ prefix matches the one
		/// AppendAssets uses to route names into the sound bank set.
		/// </summary>
		public string soundBank {
			get {
				return CharacterConfig == null ? string.Empty : "SoundBank_" + CharacterConfig.soundBankName;
			}
		}
		
		public string bossSoundBank {
			get {
				return CharacterConfig == null ? string.Empty : "SoundBank_" + CharacterConfig.soundBankName + "Boss";
			}
		}

		/// <summary>
		/// Created on first access, so nothing is built for cards whose stats are never read.
		/// </summary>
		public CardStatConfigs variables {
			get {
				if(_variables == null) {
					_variables = new CardStatConfigs(this);
				}
				return _variables;
			}
		}
		#endregion

		#region Implicit

		/// <summary>
		/// Builds a CardPlayed power from a JSON template: a position selector followed by a
		/// SpawnEffect of this card's Id, amount one, OnSpot 0, using the player's card. Id must
		/// already be set, since it fills both the UniqueId and CardId placeholders.
		/// </summary>
		private void AddImplicitSpawnEffect() {
			var jsonTemplate = @"
				{
					""Trigger"":
					{
						""Type"": ""CardPlayed""
					},
					""UniqueId"": ""ImplicidCard{CARDID}"",
					""Nodes"" : [
						{
							""Type"": ""PlayCardPositionSelector""
						},
						{
							""Type"": ""SpawnEffect"",
							""Params"":
							{
								""CardId"": {CARDID},
								""Amount"": ""1"",
								""OnSpot"": {ONSPOT},
								""UseCardFromPlayer"": true
							}
						}
					]
				}";
			jsonTemplate = jsonTemplate.Replace("{CARDID}", Id.ToString());
			jsonTemplate = jsonTemplate.Replace("{ONSPOT}", "0");
			

			powers.Add(new Power(fsJsonParser.Parse(jsonTemplate)));
		}
		#endregion

		#region IO

		/// <summary>
		/// Requirements is always non-null afterwards: an empty CardUnlockRequirements is used when
		/// the key is missing, and an existing instance is refilled rather than replaced.
		/// </summary>
		private void ParseRequirements(Dictionary<string,fsData> dict) {
			if(dict.ContainsKey("Requirements")) {
				var requirementsData = dict["Requirements"];
				if(requirements != null) {
					requirements.FromJSON(requirementsData);
				} else {
					requirements = new CardUnlockRequirements(requirementsData);
				}
			} else {
				requirements = new CardUnlockRequirements();
			}
		}

		/// <summary>
		/// Unlike requirements, Targeting stays null when the card has no Targeting entry.
		/// </summary>
		private void ParseTargeting(Dictionary<string,fsData> dict) {
			if(dict.ContainsKey("Targeting")) {
				if(Targeting != null) {
					Targeting.FromJSON(dict["Targeting"]);
				} else {
					Targeting = new Targeting(dict["Targeting"]);
				}
			}
		}	
		
		#endregion
		#region IComparable implementation

		/// <summary>
		/// Orders by mana cost first, then by theme through string.Compare, which accepts null
		/// themes, then by name key.
		/// </summary>
		public int CompareTo(CardConfig other) {
			if(ManaCost != other.ManaCost){
				return ManaCost.CompareTo(other.ManaCost);
			} else if(theme != other.theme) {
				return string.Compare(theme, other.theme);
			} else {
				return NameKey.CompareTo(other.NameKey);
			}
		}
		
		#endregion

		/// <summary>
		/// Cached only once a collider has been found; until then each call repeats the lookup and
		/// returns 0.
		/// </summary>
		private float? actualIngameRadius = null;
		public float GetActualColliderRadius() {
			if(actualIngameRadius != null) {
				return (float)actualIngameRadius;
			}
			float radius = 0;
			CapsuleCollider collider = GetCollider();
			if(collider != null) {
				// The shared Unit.GlobalRadiusAddition is added to the raw capsule radius.
				radius = collider.radius + Unit.GlobalRadiusAddition;
				actualIngameRadius = radius;
			}
			return radius;
		}

		/// <summary>
		/// Outer radius of the whole formation: the ring radius r / sin(π/n) plus one unit radius.
		/// For example, 3 units with r = 0.5 give 0.5 / sin(60°) + 0.5 ≈ 1.08. Spells use a fixed
		/// 0.2, single units their own radius, and more than 9 units return 0.
		/// </summary>
		public float GetCardPlacementRadius() {
			if(Type == CardType.Spell) {
				return 0.2f;
			}
			if(unitCount > 9) {
				Debug.LogError("Mobs with over 9 units are not supported, at the moment!");
				return 0;
			}
			float radius = GetActualColliderRadius();
			if(unitCount == 1) {
				return radius;
			}
			// Seven units form a six-slot ring with the last unit at the centre, so the ring count
			// drops to 6.
			int realUnits = unitCount != 7 ? unitCount : unitCount - 1;
			float angle = Mathf.PI / realUnits;
			
			return (radius / Mathf.Sin(angle)) + radius;
		}

		/// <summary>
		/// Places each index on a ring of realUnits slots with a step of 2π/n, at distance r /
		/// sin(π/n), so neighbours sit 2r apart and just touch. For example, 7 units with r = 0.5
		/// give 60° steps at distance 1.0. With 7 or more units the last index stays at the centre,
		/// and flipFormation starts the ring to the left instead of the right.
		/// </summary>
		public Vector3 GetUnitPlacementPosition(Vector3 position, int index, bool flipFormation) {
			if(unitCount > 9) {
				Debug.LogError("Mobs with over 9 units are not supported, at the moment!");
				return position;
			}
			if(unitCount == 1 || (unitCount >= 7 && index == unitCount - 1)) {
				return position;
			}
			int realUnits = unitCount != 7 ? unitCount : unitCount - 1;
			float angle = Mathf.PI * 2 / realUnits;
			Vector3 forward = !flipFormation ? Vector3.right : Vector3.left;

			// Two units line up forward and back instead, each at distance r from the centre.
			if(unitCount == 2) {
				forward = Vector3.forward;
			}
			Vector3 dir = Quaternion.AngleAxis(angle * Mathf.Rad2Deg * index, Vector3.up) * forward;
			return position + dir * (GetActualColliderRadius() / Mathf.Sin(angle / 2));
		}

		/// <summary>
		/// Resolves the character's ingame asset through AssetConfigs and the asset cache. It logs
		/// and returns null when the asset config or the collider is missing, and returns null
		/// without a log when the cached GameObject is null.
		/// </summary>
		private CapsuleCollider GetCollider() {
			
			CapsuleCollider collider = null;
			string ingame = CharacterConfig.Ingame;
			AssetConfig asset = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(ingame);
			if(asset == null) {
				Debug.LogError("Ingame asset " + ingame + " not found for card " + NameKey);
			} else {
				GameObject go = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(asset.Bundle, asset.Name);
				if(go != null) {
					collider = go.GetComponent<CapsuleCollider>();
					if(collider == null) {
						Debug.LogWarning("Could not find collider from character " + ingame);
					}
				}
			}
			return collider;
		}


		/// <summary>
		/// Spells count with any power and characters only beyond the implicit spawn power; enemies
		/// also count when they carry an OASISDescOverride.
		/// </summary>
		public bool hasPower {
			get {
				return powers == null ? false : powers.Count > 0 && Type == CardType.Spell ||
							powers.Count > 1 && Type == CardType.Character ||
							(CharacterConfig != null && CharacterConfig.Tags.Contains("Enemy") && !string.IsNullOrEmpty(OASISDescOverride));
			}
		}
		
		/// <summary>
		/// Maps the asset names from GetAllRequiredAssets to bundle names through AssetConfigs,
		/// dropping names without a config, and turns each sound bank name into a lower-case
		/// soundbanks/&lt;name&gt;.bnk path.
		/// </summary>
		public void GetAllRequiredBundles(HashSet<string> assetBundles, HashSet<string> soundbankBundles) {
			HashSet<string> assetFileNames = new HashSet<string>();
			HashSet<string> bankNames = new HashSet<string>();
			GetAllRequiredAssets(assetFileNames, bankNames);
			foreach(string fileName in assetFileNames) {
				AssetConfig ac = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(fileName);
				if(ac != null) {
					assetBundles.Add(ac.Bundle);
				}
			}
			foreach(string bank in bankNames) {
				soundbankBundles.Add("soundbanks/" + bank.ToLower() + ".bnk");
			}
		}
		
		public void GetAllRequiredAssets(HashSet<string> assetlist, HashSet<string> soundbanks){
			GetAllRequiredUiAssets(assetlist);
			GetAllRequiredBattleAssets(assetlist, soundbanks);
		}
		
		public void GetAllRequiredUiAssets(HashSet<string> assetList){
			if(UIAssets != null) {
				foreach(string ass in UIAssets){
					assetList.Add(ass);
				}
			}
			assetList.Add(CardUIId);
			assetList.Add(ImageLowRes);
			if(!string.IsNullOrEmpty(thumbnailName)) {
				assetList.Add(thumbnailName);
			}
		}

		/// <summary>
		/// includeBoss defaults to true, and passing false still includes boss banks when this card
		/// is a boss; boss banks are then gathered for this card and every referenced card.
		/// </summary>
		public void GetAllRequiredBattleAssets(HashSet<string> assets, HashSet<string> soundbanks, bool includeBoss = true) {
			includeBoss = includeBoss || isBoss;
			HashSet<CardConfig> referencingConfigs = new HashSet<CardConfig>();
			GetAllReferenceCharactersAndPowerAssets(referencingConfigs, assets, soundbanks);
			foreach(CardConfig config in referencingConfigs) {
				foreach(string inga in config.IngameAssets){
					assets.Add(inga);
				}
				if(!string.IsNullOrEmpty(config.soundBank)) {
					soundbanks.Add(config.soundBank);
				}
				if(includeBoss) {
					if(!string.IsNullOrEmpty(config.bossSoundBank)) {
						soundbanks.Add(config.bossSoundBank);
					}
				}
			}
		}

		public void GetAllReferenceCharactersAndPowerAssets(HashSet<CardConfig> cards, HashSet<string> powerAssets, HashSet<string> powerSoundBanks) {
			IterateReferenceConfigs(cards, powerAssets, powerSoundBanks);			
		}

		/// <summary>
		/// Depth-first walk over this card's effect nodes and the cards their effects reference.
		/// Adding this card to configs before recursing marks it visited, so cyclic references end.
		/// Each effect node is instantiated only to ask for its required assets. An exception stops
		/// the walk of this card's remaining powers, but assets already appended and cards already
		/// visited stay.
		/// </summary>
		private void IterateReferenceConfigs(HashSet<CardConfig> configs, HashSet<string> powerAssetRequirements, HashSet<string> powerSoundbankRequirements) {
			// configs contained the list of visited configs. No point in visiting them again
			// We need to chek for the containment first to avoid infinite referencing loop.
			configs.Add(this);

			try {
				foreach(Power power in powers) {
					foreach(Node node in power.nodes) {
						EffectNode fxNode = node as EffectNode;
						if(fxNode != null) {
							Effect fx = fxNode.CreateInstance().effect;
							Pair<List<string>, List<CardConfig>> resources = fx.GetRequiredIngameAssets();
							AppendAssets(resources.first, powerAssetRequirements, powerSoundbankRequirements);
							if(resources.second != null) {
								foreach(var refrence in resources.second) {
									// Recursive initiation: only init when the card does not exist yet.
									if(!configs.Contains(refrence)) {
										refrence.IterateReferenceConfigs(configs, powerAssetRequirements, powerSoundbankRequirements);
									}
								}
							}
						}
					}
				}
			} catch(Exception e) {
				Debug.LogError("Could not load powers of card " + Id + "(" +  NameKey + ") because " + e);
			}
		}

		/// <summary>
		/// Names starting with SoundBank_ go to the sound bank set and the rest to assets; null and
		/// empty names are skipped.
		/// </summary>
		private void AppendAssets(IEnumerable<string> assetsIds, HashSet<string> assets, HashSet<string> soundBanks) {
			if(assetsIds == null) {
				return;
			}
			foreach(string res in assetsIds) {
				if(!string.IsNullOrEmpty(res)) {
					if(res.StartsWith("SoundBank_")) {
						soundBanks.Add(res);
					} else {
						assets.Add(res);
					}
				}
			}
		}
	} // CardConfig

	/// <summary>
	/// Static registry keyed by name key; configs is null until one of the load methods runs, and
	/// the lookups treat null as empty.
	/// </summary>
	public static class CardConfigs {

		private static Dictionary<string, CardConfig> configs { get; set; }

		/// <summary>
		/// Also clears the static Power.powers collection.
		/// </summary>
		public static void ClearConfigs() {
			if(configs != null) {
				configs.Clear();
			}

			if(Power.powers != null) {
				Power.powers.Clear();
			}
		}

		public static void FromJSON(string json) {
			FromJSON(fsJsonParser.Parse(json));
		}

		public static void FromJSON(fsData json) {

			CreateCardConfigs(json.AsDictionary);
		}

		/// <summary>
		/// Re-keys by NameKey and skips null entries; a later card with the same name key
		/// overwrites an earlier one.
		/// </summary>
		public static void FromDictionary(Dictionary<int, CardConfig> configs) {
			CardConfigs.configs = new Dictionary<string, CardConfig>();
			foreach(var kv in configs) {
				CardConfig c = kv.Value;
				if(c != null) {
					CardConfigs.configs[c.NameKey] = c;
				}
			}
		}

		/// <summary>
		/// Each catalog entry is keyed by its NameKey, so a later entry with the same key replaces
		/// an earlier one before any CardConfig is built.
		/// </summary>
		internal static void FromCatalog(){
		    Dictionary<string, fsData> cardConfigData = new Dictionary<string, fsData>();
		    Catalog.Parse(
				"CardsCatalog",
		        (file, data, json) =>
		        {
		            var dict = data.AsDictionary;
		            string nameKey = dict["NameKey"].AsString;
		            cardConfigData[nameKey] = data;
		        }
		    );

		    CreateCardConfigs(cardConfigData);
		}

		/// <summary>
		/// Replaces the whole registry; entries are keyed by the dictionary key, which with
		/// FromJSON input need not equal the card's own NameKey.
		/// </summary>
		public static void CreateCardConfigs(Dictionary<string, fsData> configData) {
		    configs = new Dictionary<string, CardConfig>();
		    foreach (var d in configData) {
		        configs.Add(d.Key, new CardConfig(d.Value));
		    }
		}

		public static Dictionary<string,CardConfig> GetCardConfigs() {
			return configs;
		}
		
		public static CardConfig GetCard(string cardName) {
			if(configs != null && configs.ContainsKey(cardName)) {
				return configs[cardName];
			}
			return null;
		}

		/// <summary>
		/// Linear scan comparing each card's Id with the item value.
		/// </summary>
		public static bool IsCard(ItemId item) {
			if(configs != null) {
				foreach(var kp in configs) {
					if(kp.Value.Id == (int)item) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Linear scan returning the first card with a matching Id, or logging and returning null.
		/// </summary>
		public static CardConfig GetCardById(int cardId) {
			if(configs != null) {
				foreach(var kp in configs) {
					if(kp.Value.Id == cardId) {
						return kp.Value;
					}
				}
			}
			Debug.LogError("card not found: " + cardId);
			return null;
		}
	} // CardConfigs

} // PrivoTro.DragonFire
