/*
 * Builds equippable item configs from JSON and keeps them in one static table keyed by ItemId,
 * shared by gear (body, head, weapon) and avatar parts. The base class parses the fields both
 * kinds have. GearConfig adds display scale, theme bonuses, an optional weapon and lazily loaded
 * mask bits, while AvatarPieceConfig adds a level gate and a lock state driven by the store.
 * HeroEquippableItemConfigs must be filled through FromCatalog or ClearConfigs before any lookup,
 * because Items starts null.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PrivoTro.DragonFire {
  public class HeroEquippableItemConfig {
    /// <summary>
    /// Default avatar-part item for each slot, covering the same slots as AvatarPieceConfig.Types.
    /// </summary>
    public static readonly Dictionary<GearType, ItemId> defaultGear = new Dictionary<GearType, ItemId>()
    {
      { GearType.Detail, (ItemId)0 },
      { GearType.Eyebrows, (ItemId)0 },
      { GearType.Eyes, (ItemId)1554 },
      { GearType.FacialHair, (ItemId)0 },
      { GearType.Glasses, (ItemId)0 },
      { GearType.Hair, (ItemId)0 },
      { GearType.Mouth, (ItemId)1555 },
    };

    public HeroEquippableItemConfig(string id, fsData json) {
      var jsonDict = json.AsDictionary;
      nameKey = id;
      // AssetId is required, because the indexer throws KeyNotFoundException when it is absent;
      // the other fields fall back to defaults such as Head and item id 0.
      AssetId = jsonDict["AssetId"].AsString;
      slot = JSONUtils.ParseEnum("Slot", jsonDict, GearType.Head);
      ingameId = JSONUtils.ParseString("Ingame", jsonDict, null);
      itemId = (ItemId)JSONUtils.ParseInt("ItemId", jsonDict, 0);

      // These two names keep their config but always end with an empty AssetId, whatever the JSON
      // holds.
      if (nameKey == "NakedShirt" || nameKey == "NakedLady")
        AssetId = string.Empty;
    }

    public string nameKey { get; private set; }
    public string AssetId { get; private set; }
    public GearType slot { get; private set; }
    public string ingameId { get; private set; }
    public ItemId itemId { get; private set; }
    /// <summary>
    /// Reads the live inventory on each access, so the result follows the player's current items.
    /// </summary>
    public bool hasItem { get { return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId) > 0; } }

    /// <summary>
    /// MemberwiseClone copies reference members by reference, so subclasses override this to give
    /// the clone its own copies of nested objects.
    /// </summary>
    internal virtual HeroEquippableItemConfig ShallowClone()
    {
        HeroEquippableItemConfig clone = (HeroEquippableItemConfig) this.MemberwiseClone();
        return clone;
    }
  }

  public class AvatarPieceConfig : HeroEquippableItemConfig {
    public AvatarPieceConfig(string id, fsData json) : base(id, json) {
      var jsonDict = json.AsDictionary;
      // Without an UnlockRequirements object the minimum level stays 0.
      if (jsonDict.ContainsKey("UnlockRequirements") && jsonDict["UnlockRequirements"].IsDictionary) {
        var unlockRequirementsDict = jsonDict["UnlockRequirements"].AsDictionary;
        unlockRequirementPlayerLevel = JSONUtils.ParseInt("MinPlayerLevel", unlockRequirementsDict, 0);
      }
    }

    public static GearType[] Types = new GearType[] {
      GearType.Detail,
      GearType.Eyebrows,
      GearType.Eyes,
      GearType.FacialHair,
      GearType.Glasses,
      GearType.Hair,
      GearType.Mouth,
    };

    public static bool IsColorizable(GearType type) {
      return type == GearType.Eyebrows || type == GearType.FacialHair || type == GearType.Hair;
    }

    public int unlockRequirementPlayerLevel { get; private set; }
    public bool isOwned { get { return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId) > 0; } }
    /// <summary>
    /// Because locked already covers the unowned cases, this is true only for an unowned item whose
    /// level requirement is met and which has a store product.
    /// </summary>
    public bool canPurchase { get { return !locked && !isOwned && product != null; } }
    public bool valid { get { return isOwned || product != null; } }
    /// <summary>
    /// An owned item is never locked; otherwise a missing store product locks it even when the
    /// level is high enough.
    /// </summary>
    public bool locked { get { return !isOwned && ((ClientMetaGame.MetaPlayer.Level < unlockRequirementPlayerLevel) || product == null); } }
    public string lockReason { get { return "Player level " + unlockRequirementPlayerLevel + " required"; } }

    public StoreProduct product {
      get {
        // Looked up in the avatar shop on every access and not cached.
        return Store.Instance.avatarShop.GetProductForItem(itemId);
      }
    }

    public static void FromJSON(string json) { FromJSON(fsJsonParser.Parse(json)); }
    public static void FromJSON(fsData json) {
      var jsonDict = json.AsDictionary;
      // ToDictionary throws ArgumentException if two entries share an item id, including entries
      // that all omit ItemId and so default to 0.
      Extensions.Merge(HeroEquippableItemConfigs.Items, jsonDict.Select((entry) => new AvatarPieceConfig(entry.Key, entry.Value)).ToDictionary(e => e.itemId));
    }
  }

  public class GearConfig : HeroEquippableItemConfig {
    public GearConfig(string id, fsData json) : base(id, json) {
      var jsonDict = json.AsDictionary;
      uiAssetScale = JSONUtils.ParseFloat("Scale", jsonDict, 1.0f);
      weaponPowerCardId = JSONUtils.ParseInt("CardId", jsonDict, 1333);

      // Scales under 0.1, including zero and negatives, fall back to 1.
      if (uiAssetScale < 0.1f)
        uiAssetScale = 1.0f;

      uiAssetPositionOffset = JSONUtils.ParseVector3("PositionOffset", jsonDict, Vector3.zero);

      themeBonus = new Dictionary<string, int>();
      // Any key containing Theme_ whose split on underscores gives exactly two parts adds a bonus:
      // Theme_Fire set to 3 stores Fire = 3, while Theme_Ice_2 is skipped, as are bonuses of 0 or
      // less; two keys that give the same theme id make Add throw.
      foreach (var it in jsonDict) {
        if (it.Key.Contains("Theme_") && (!it.Value.IsNull)) {
          var name = it.Key.Split('_');
          if (name.Length != 2) continue;

          var themeId = name[1];
          var bonus = (int)it.Value.AsInt64;
          if (bonus > 0)
            themeBonus.Add(themeId, bonus);
        }
      }

      weapon = null;
      // The weapon is built only when Weapon is an object, and it receives this item's id.
      if (jsonDict.ContainsKey("Weapon") && jsonDict["Weapon"].IsDictionary) {
        var weaponData = jsonDict["Weapon"].AsDictionary;
        weapon = new Weapon(weaponData, (int)itemId);
      }
    }

    public static GearType[] Types = new GearType[] {
      GearType.Body,
      GearType.Head,
      GearType.Weapon,
    };

    public Dictionary<string, int> themeBonus { get; private set; }
    public Weapon weapon { get; private set; }
    public int weaponPowerCardId { get; private set; }
    public float uiAssetScale { get; private set; }
    public Vector3 uiAssetPositionOffset { get; private set; }
    public int maskBits
    {
      get
      {
        // -1 marks the value as not yet loaded; a found asset caches its bits, while a missing one
        // logs and returns 0 without caching, so later reads try again.
        if (_maskBits == -1)
        {
          AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(ingameId);
          GearDataAsset asset = config == null ? null : OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(config.Bundle, config.Name, null);

          if (asset != null)
          {
            _maskBits = asset.maskBits;
          }
          else
          {
            Debug.LogWarning("Gear data asset '" + ingameId + "' is missing or not loaded for '" + AssetId + "'!");
            return 0;
          }
        }
        return _maskBits;
      }
    }

    public static void FromJSON(string json) { FromJSON(fsJsonParser.Parse(json)); }
    public static void FromJSON(fsData json) {
      var jsonDict = json.AsDictionary;
      Extensions.Merge(HeroEquippableItemConfigs.Items, jsonDict.Select((entry) => new GearConfig(entry.Key, entry.Value)).ToDictionary(e => e.itemId));
    }

    /// <summary>
    /// Tests the two lowest bits; both checks see 0 and return false while the gear asset is
    /// unavailable.
    /// </summary>
    public bool IsColorizable() { return (maskBits & 3) != 0; }
    public bool ShouldHideBeardWhenEquipped() { return (maskBits & 16) != 0; }

    private int _maskBits = -1;

    internal override HeroEquippableItemConfig ShallowClone()
    {
        // The clone gets its own Weapon copy, so changing its weapon leaves the original
        // untouched, while themeBonus stays shared.
        GearConfig clone = (GearConfig)base.MemberwiseClone();
        if (weapon != null)
        {
            clone.weapon = weapon.ShallowClone();
        }

        return clone;
    }
  }

  public static class HeroEquippableItemConfigs {
    /// <summary>
    /// Null until ClearConfigs or FromCatalog creates it, and every lookup below uses it directly.
    /// </summary>
    public static Dictionary<ItemId, HeroEquippableItemConfig> Items { get; private set; }
    /// <summary>
    /// OfType also yields subclasses, unlike IsGear and IsAvatarPiece, which require the exact
    /// type.
    /// </summary>
    public static IEnumerable<GearConfig> Gear { get { return Items.Values.OfType<GearConfig>(); } }
    public static IEnumerable<AvatarPieceConfig> AvatarParts { get { return Items.Values.OfType<AvatarPieceConfig>(); } }

    public static void ClearConfigs() {
      if (Items != null)
        Items.Clear();
      else
        Items = new Dictionary<ItemId, HeroEquippableItemConfig>();

    }

    /// <summary>
    /// FacialHair is shown as Beard, and types not listed give an empty string.
    /// </summary>
    public static string GetNameForType(GearType type) {
      switch (type) {
        case GearType.Head: return "Head";
        case GearType.Body: return "Body";
        case GearType.Weapon: return "Weapon";
        case GearType.Eyebrows: return "Eyebrows";
        case GearType.Eyes: return "Eyes";
        case GearType.Mouth: return "Mouth";
        case GearType.Detail: return "Detail";
        case GearType.Glasses: return "Glasses";
        case GearType.Hair: return "Hair";
        case GearType.FacialHair: return "Beard";
        default: return string.Empty;
      }
    }

    internal static void FromCatalog() {
      // Replaces the table, then parses gear before avatar parts; indexer assignment means a later
      // entry with an item id already in use overwrites the earlier one rather than throwing.
      Items = new Dictionary<ItemId, HeroEquippableItemConfig>();
      Catalog.Parse("GearCatalog", (file, gearData, json) => {
        var jsonDict = gearData.AsDictionary;

        // The catalog Id becomes the config's nameKey.
        var id = jsonDict["Id"].AsString;
        var itemConfig = new GearConfig(id, gearData);
        Items[itemConfig.itemId] = itemConfig;
      });

      Catalog.Parse("AvatarPartsCatalog", (file, gearData, json) => {
        var jsonDict = gearData.AsDictionary;

        var id = jsonDict["Id"].AsString;
        var itemConfig = new AvatarPieceConfig(id, gearData);
        Items[itemConfig.itemId] = itemConfig;
      });
    }

    public static HeroEquippableItemConfig GetEquippableItemConfig(ItemId id) { return !Items.ContainsKey(id) ? null : Items[id]; }

    /// <summary>
    /// A linear scan that returns the first match in dictionary order, or null.
    /// </summary>
    public static HeroEquippableItemConfig GetEquippableItemConfig(string nameKey) {
      foreach (var gearConfig in Items.Values) {
        if (gearConfig.nameKey == nameKey)
          return gearConfig;
      }

      return null;
    }

    public static HeroEquippableItemConfig[] GetEquippableItemConfigs(GearType type) {
      return Items.Values.Where(gear => gear.slot == type).ToArray();
    }

    public static HeroEquippableItemConfig[] GetEquippableItemConfigs() {
      return Items.Values.ToArray();
    }

    public static bool IsGear(ItemId itemId) {
      return Items.ContainsKey(itemId) ? Items[itemId].GetType() == typeof(GearConfig) : false;
    }

    public static bool IsAvatarPiece(ItemId itemId) {
      return Items.ContainsKey(itemId) ? Items[itemId].GetType() == typeof(AvatarPieceConfig) : false;
    }

  }
}
