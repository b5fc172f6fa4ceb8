/*
 * Loads game configs and previews characters: Initialize runs UpdateLocalAssets, which loads the
 * configs and fills the shared static gear-name arrays, and GetCharacterNames groups card IDs for
 * selection. A LoadCharacter overload then spawns or adopts a prefab and records its CharacterData
 * and SkeletonAnimation. SetAnimation and SetFlipX act on that loaded character, and ChangeOutfit
 * turns three indices into gear on the Hero. Call Initialize before GetCharacterNames or
 * ChangeOutfit, and call LoadCharacter before SetAnimation, whose charData and skelAnim are null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CharacterTool
    {
        /// <summary>
        /// Set only from UpdateLocalAssets' result, so a failed load is retried on the next
        /// Initialize call.
        /// </summary>
        private bool isInitialized;

        private CharacterData charData;
        private SkeletonAnimation skelAnim;
        /// <summary>
        /// charPrefab is the character on show and is destroyed by the next load; vfxPrefab is
        /// replaced on each SetAnimation call.
        /// </summary>
        private GameObject charPrefab, vfxPrefab;
        /// <summary>
        /// Only the overload taking an existing prefab sets this; the spawning overload leaves it
        /// null after PreLoadCharacter.
        /// </summary>
        private HeroGearHandler gearHandler;
        /// <summary>
        /// Static and set by UpdateGearsData; until then ChangeOutfit does nothing.
        /// </summary>
        public static bool acquiredGears;

        /// <summary>
        /// Maps the first word of a card's Ingame name to that group's sorted card IDs; rebuilt by
        /// each GetCharacterNames call.
        /// </summary>
        private Dictionary<string, List<string>> dictCharNames = new Dictionary<string, List<string>>();

        /// <summary>
        /// Static, so all instances share one list per slot; each holds a single placeholder until
        /// UpdateGearsData replaces it.
        /// </summary>
        public static string[]
            gearsHead = new[] {"Not Loaded!"},
            gearsBody = new[] {"Not Loaded!"},
            gearsWeapon = new[] {"Not Loaded!"};

        /// <summary>
        /// Reset to 0 by SetAnimation; nothing in this class advances it.
        /// </summary>
        public float animCurrentTime;

        /// <summary>
        /// With forceInit true, configs are reloaded even after an earlier success.
        /// </summary>
        public void Initialize(bool forceInit = false)
        {
            if (isInitialized && forceInit == false) return;

            this.isInitialized = UpdateLocalAssets();
        }

        private bool IsHero()
        {
            if (charData != null && charData.charName == "Hero") return true;
            return false;
        }

        public void UpdateGearsData()
        {
            var dict = HeroEquippableItemConfigs.Items;
            var gears = dict.Values;

            // "-" is added as a no-gear entry, which AddGear treats as removal; for head keys
            // "HelmB" and "HelmA" the result is three sorted entries: "-", "HelmA" and "HelmB" in
            // the default comparer's order.
            gearsHead = gears.Where(gear => gear.slot == GearType.Head).Select(gear => gear.nameKey)
                .Concat(new[] {"-"}).OrderBy(k => k).ToArray();
            gearsBody = gears.Where(gear => gear.slot == GearType.Body).Select(gear => gear.nameKey)
                .Concat(new[] {"-"}).OrderBy(k => k).ToArray();
            gearsWeapon = gears.Where(gear => gear.slot == GearType.Weapon).Select(gear => gear.nameKey)
                .Concat(new[] {"-"}).OrderBy(k => k).ToArray();
            acquiredGears = true;
        }

        #region Ingamechanging

        /// <summary>
        /// A name other than "-" is looked up as a nameKey and cast to GearConfig, which throws if
        /// the config has another type.
        /// </summary>
        private void AddGear(CharToolHero hero, string gearName, GearType gearType)
        {
            if (gearName == "-")
            {
                hero.RemoveGear(gearType);
                return;
            }

            GearConfig gear =
                (GearConfig) HeroEquippableItemConfigs.GetEquippableItemConfig(gearName);
            hero.AddGear(gear);
        }

        /// <summary>
        /// Indices are positions in the static arrays as sorted by UpdateGearsData; one out of
        /// range throws. All three slots are set before a single UpdateHero call.
        /// </summary>
        public void ChangeOutfit(int gearHeadIndex, int gearBodyIndex, int gearWeaponIndex)
        {
            if (charPrefab == null) return;
            if (acquiredGears == false) return;
            if (!IsHero()) return;
            var hero = charPrefab.GetComponent<CharToolHero>();
            if (hero == null) return;

            AddGear(hero, gearsHead[gearHeadIndex], GearType.Head);
            AddGear(hero, gearsBody[gearBodyIndex], GearType.Body);
            AddGear(hero, gearsWeapon[gearWeaponIndex], GearType.Weapon);

            hero.UpdateHero();
        }

        /// <summary>
        /// If "AssetList" is not in Resources, reading catalog.text throws inside the try, so the
        /// exception is logged and false is returned; any exception skips the loaders after it.
        /// </summary>
        public bool UpdateLocalAssets()
        {
            TextAsset catalog = Resources.Load<TextAsset>("AssetList");

            try
            {
                OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FromJSON(catalog.text);
                BuildingConfigs.FromCatalog();
                CardConfigs.FromCatalog();
                ColorConfigs.FromCatalog();
                // Item prices come from this inline JSON literal, not the catalog.
                ItemConfigs.FromJSON(
                    "{\r\n\t\t\t\"SoftCurrency\":\r\n\t\t\t{\r\n\t\t\t\t\"Price\":\r\n\t\t\t\t{\r\n\t\t\t\t\t\"Amount\": 0.1,\r\n\t\t\t\t\t\"Currency\": \"Hard\" \r\n\t\t\t\t}\r\n\t\t\t},\r\n" +
                    "\t\t\t\"HardCurrency\":\r\n\t\t\t{\r\n\t\t\t\t\"Price\":\r\n\t\t\t\t{\r\n\t\t\t\t\t\"Amount\": 0.5,\r\n\t\t\t\t\t\"Currency\": \"Cash\" \r\n\t\t\t\t}\r\n\t\t\t},\r\n" +
                    "\t\t\t\"Key\":\r\n\t\t\t{\r\n\t\t\t\t\"Price\":\r\n\t\t\t\t{\r\n\t\t\t\t\t\"Amount\": 1,\r\n\t\t\t\t\t\"Currency\": \"Hard\" \r\n\t\t\t\t}\r\n\t\t\t},\r\n" +
                    "\t\t\t\"CardPart\":\r\n\t\t\t{\r\n\t\t\t\t\"Price\":\r\n\t\t\t\t{\r\n\t\t\t\t\t\"Amount\": 2,\r\n\t\t\t\t\t\"Currency\": \"Hard\" \r\n\t\t\t\t}\r\n\t\t\t},\r\n" +
                    "\t\t\t\"Sprocket\":\r\n\t\t\t{\r\n\t\t\t\t\"Price\":\r\n\t\t\t\t{\r\n\t\t\t\t\t\"Amount\": 1,\r\n\t\t\t\t\t\"Currency\": \"Hard\" \r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t}");
                HeroEquippableItemConfigs.FromCatalog();
                PlayerConfig.FromCatalog();
                // Runs last because it reads HeroEquippableItemConfigs, loaded just before.
                UpdateGearsData();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return false;
        }

        #endregion

        #region Loading / Setting

        /// <summary>
        /// Destroys the old instance at once and clears gearHandler so the previous character's
        /// handler is not reused.
        /// </summary>
        private void PreLoadCharacter(out string[] characterAnimNames)
        {
            if (charPrefab != null) UnityEngine.Object.DestroyImmediate(charPrefab);
            characterAnimNames = null;
            gearHandler = null;
        }

        /// <summary>
        /// For IDs "K2" and "K1" whose Ingame names both split to "Knight" first, the result holds
        /// "Knight" mapped to ["K1", "K2"]; the returned keys are sorted.
        /// </summary>
        public string[] GetCharacterNames()
        {
            dictCharNames.Clear();
            foreach (KeyValuePair<string, CardConfig> item in CardConfigs.GetCardConfigs())
            {
                string charName =
                    item.Value.Ingame.SplitCamelCaseIntoArray()[
                        0];
                // An empty first word is grouped under "-".
                if (charName == string.Empty) charName = "-";
                string charID = item.Key;

                if (!dictCharNames.ContainsKey(charName))
                    dictCharNames.Add(charName, new List<string>());
                dictCharNames[charName].Add(charID);
            }

            foreach (string charName in dictCharNames.Keys)
            {
                dictCharNames[charName].Sort();
            }
            return dictCharNames.Keys.OrderBy(k => k).ToArray();
        }

        /// <summary>
        /// GetCharacterNames must run first; an unknown name throws KeyNotFoundException.
        /// </summary>
        public string[] GetCharacterVariationNames(string charName)
        {
            return dictCharNames[charName].ToArray();
        }

        /// <summary>
        /// Resolves the card ID to its CharacterConfig.Ingame asset and spawns it through
        /// CharSpawner; either lookup failing logs an error and returns false.
        /// </summary>
        private bool LoadCharacter(string charName, out GameObject prefab)
        {
            prefab = null;
            CardConfig card = CardConfigs.GetCard(charName);
            if (card == null)
            {
                Debug.LogError("Could not get card " + charName);
                return false;
            }

            string ingameAsset = card.CharacterConfig.Ingame;
            AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs
                .FindAssetConfig(ingameAsset);
            if (config == null)
            {
                Debug.LogError("Ingame asset " + ingameAsset + " not found for card " + charName);
                return false;
            }

            OnDemandSingletonMonoBehaviour<CharSpawner>.Instance.SpawnAsset(config, out prefab);
            return true;
        }

        /// <summary>
        /// Also replaces charData; the prefab must have a CharacterAnimationHandler, or this
        /// throws.
        /// </summary>
        private void GetCharacterAnimNames(string charName, GameObject prefab, out string[] characterAnimNames)
        {
            charData = new CharacterData(charName);

            var animHandler = prefab.GetComponent<CharacterAnimationHandler>();
            skelAnim = animHandler.skeletonAnimation;
            var charAnimations = skelAnim.skeleton.Data.Animations;
            characterAnimNames = charAnimations.Select(spAnim => spAnim.Name).ToArray();
        }

        /// <summary>
        /// Adopts a prefab that already exists instead of spawning one; always returns true.
        /// </summary>
        public bool LoadCharacter(string charName, GameObject prefab, out string[] characterAnimNames)
        {
            PreLoadCharacter(out characterAnimNames);

            charPrefab = prefab;
            gearHandler = prefab.GetComponent<HeroGearHandler>();

            GetCharacterAnimNames(charName, prefab, out characterAnimNames);

            return true;
        }

        public bool LoadCharacter(string charName, out string[] characterAnimNames, out GameObject prefab)
        {
            Debug.Log(string.Format("Loading character '{0}'...", charName));
            PreLoadCharacter(out characterAnimNames);
            if (LoadCharacter(charName, out prefab) == false) return false;

            charPrefab = prefab;

            GetCharacterAnimNames(charName, prefab, out characterAnimNames);

            return true;
        }

        /// <summary>
        /// Reset, then gear update, then Update(0) applies the new animation's first pose without
        /// advancing time. The previous effect is destroyed, and a new one spawns only when
        /// GetVisualEffectName gives a name.
        /// </summary>
        public void SetAnimation(string animName, out bool isLooped)
        {
            string variationName;
            charData.GetCharAnimData(animName, out variationName, out isLooped);
            skelAnim.AnimationName = animName;
            skelAnim.loop = isLooped;
            skelAnim.Reset();
            if (gearHandler != null)
            {
                gearHandler.UpdateGear();
            }
            skelAnim.Update(0);
            animCurrentTime = 0;

            if (vfxPrefab != null) UnityEngine.Object.DestroyImmediate(vfxPrefab);
            string vfxName = charData.GetVisualEffectName(animName, variationName);
            if (vfxName != null) OnDemandSingletonMonoBehaviour<CharSpawner>.Instance.SpawnVfx(vfxName, out vfxPrefab);
        }

        /// <summary>
        /// Does nothing before a character is loaded.
        /// </summary>
        public void SetFlipX(bool flipAnim)
        {
            if (skelAnim != null) skelAnim.skeleton.FlipX = flipAnim;
        }

        #endregion

        #region Updating

        public void Update()
        {
        }

        #endregion
    }
}
