/*
 * Builds a fixed character definition from one JSON dictionary in the constructor. Each stat is
 * read with its field initializer or a literal passed as the fallback. The constructor then
 * derives the name-and-theme key, the sound bank name and the sound info from the Ingame prefab
 * name. MutableCharacterConfig.Reset copies the readonly base values into per-character stats.
 * HighResIngame is checked against the asset configs every time it is read, so GameManagers must
 * be available at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FullSerializer;
using PrivoTro.DragonFire;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PrivoTro.DragonFire {
[Serializable]
public class CharacterConfig {
	public readonly PhysicsProperties Physical;
	public readonly ProjectileConfig ProjectileConfig;
	public readonly SoundInfo soundInfo;
	
	public readonly MemFloat baseAttackRange;
	/// <summary>
	/// Starts at 1.2, and the constructor raises it to 2.0 for melee characters. The
	/// AgroRangeMultiplier key is read after that with the current value as its fallback, so a
	/// melee entry without the key ends at 2.0 and any other type at 1.2.
	/// </summary>
	public readonly MemFloat agroRangeMultiplier = 1.2f;
	
	public readonly AOEAttackType AOEAttackType;
	public readonly MemFloat AOEDamagePercentage;
	public readonly MemFloat2 baseAOERadius;
	public readonly MemFloat AOEKnockbackPercentage;
	
	public readonly TargetingType targetingType;
	public readonly CharacterType CharacterType;
	private string highResIngame;
	
	public readonly MemFloat2 baseMaxVelocity;
	public readonly MemFloat baseTimeInBetweenAttacks;
	public readonly MemFloat2 RetreatDistanceFactor;
	public readonly MemFloat RetreatVelocityFactor;
	public readonly MemFloat2 WalkingAnimationThresholdFactor;
	public readonly MemFloat TargetHeightFactor;
	
	public readonly IntRange baseHealth;
	public readonly IntRange baseHealthLoss;
	
	public readonly string Ingame;
	public string HighResIngame {
		get {
			// Looks for an asset registered under Ingame plus HighRes. If none exists, the plain
			// Ingame name is returned instead.
			var asset = GameManagers.Instance.AssetConfigs.FindAssetConfig(highResIngame);
			if (asset == null) {
				return Ingame;
			}
			
			return highResIngame;
		}
		private set {
			highResIngame = value;
		}
	}
	public HashSet<string> Tags { get; private set; }
	public readonly float sameTeamColliderScaleZ;

	public readonly MemFloat baseChargedPowerRegenRate;
	public readonly FloatRange baseKnockbackImpulse;
	public readonly float healthBarYOffset;
	public IntRange baseDamage;
	public readonly string ChargedPowerReticle;
	public readonly MemFloat knockbackAngleDeg;

	public readonly string nameAndTheme;
	public readonly string soundBankName;
	
	public readonly bool canAttack;

	public readonly bool hasKnockbackPower;
	public readonly MemInt knockbackPowerDamage;
	public readonly MemFloat2 knockbackPowerFreezeTime;
	public readonly MemInt knockbackPowerImpulse;
	public readonly MemFloat3 knockbackPowerRadius;
	public readonly float preAttackDelay;

	public readonly MemFloat3 childUnitLimit;

	/// <summary>
	/// Matches names ending in Char or Tot followed by PF, ignoring case. Group 2 is set only for
	/// the Tot form.
	/// </summary>
	static readonly Regex NameConventionRE = new Regex(@"^(.+)(?:Char|(Tot))PF$", RegexOptions.IgnoreCase);
	/// <summary>
	/// Derives the sound bank from the prefab name: GoblinCharPF gives Goblin and GoblinTotPF gives
	/// GoblinTot. HeroPrefab comes back unchanged, and a name that breaks the convention is logged
	/// as an error and also comes back unchanged.
	/// </summary>
	string ParseSoundBankName(string Ingame) {
		if (Ingame == "HeroPrefab") {
			return Ingame;
		}
		else {
			Match match = NameConventionRE.Match(Ingame);
			if (match.Success) {
				if (match.Groups[2].Success) {
					return match.Groups[1].ToString() + match.Groups[2].ToString();
				} else {
					return match.Groups[1].ToString();
				}
			}
			else {
				Debug.LogError("Character doesn't follow naming convention! " + Ingame);
			}
			return Ingame;
		}
	}
	
	
	public bool hasProjectile {
		get {
			// True only when a projectile block was parsed and it names a non-empty asset id.
			return ProjectileConfig != null && ProjectileConfig.assetId != null &&
				ProjectileConfig.assetId.Length > 0;
		}
	}

	public bool shouldPlayRangedSounds {
		get { return hasProjectile; }
	}

	/// <summary>
	/// Splits the SplitCamelCase result on spaces and joins the words up to and including the first
	/// one in the theme list, so words A B C D with C as the first theme give ABC. If no word is a
	/// theme, a warning is logged and the input is returned. HeroPrefab gives null.
	/// </summary>
	private string ParseNameAndTheme(string input) {
		if (Ingame == "HeroPrefab") {
			return null;
		}
		
		string str = input.SplitCamelCase();
		string[] parts = str.Split(' ');
		int index = -1;
		for (int i = 0; i < parts.Length; i++) {
			if (ThemeUtil.GetThemes().Contains(parts[i])) {
				index = i;
				break;
			}
		}
		if (index == -1) {
			Debug.LogWarning("Unable parse name and theme of " + input);
			return input;
		}
		
		string result = parts[0];
		for (int i = 1; i <= index; i++) {
			result += parts[i];
		}
		return result;
	}

	public CharacterConfig(fsData json, CardConfig cardConfig) {
		// Set before parsing so that Tags.ToList() below supplies an empty list as the fallback.
		Tags = new HashSet<string>();
		
		var dict = json.AsDictionary;
		// Only the character type parse is wrapped, so the rethrown message can name the card and
		// the raw type string.
		try {
			CharacterType = JSONUtils.ParseEnum("CharacterType", dict, CharacterType);
			if (CharacterType == CharacterType.Melee) {
				agroRangeMultiplier = 2.0f;
			}
		}
		catch (Exception) {
			throw new Exception("Unable to parse character type of " + cardConfig.NameKey + ". The type is " + (dict.ContainsKey("CharacterType") ? dict["CharacterType"].AsString : "(null)"));
		}
		TargetHeightFactor = JSONUtils.ParseFloat("TargetHeightFactor", dict, TargetHeightFactor);

		baseHealth = new IntRange(JSONUtils.ParseString("Health", dict));
		baseHealthLoss = new IntRange(JSONUtils.ParseString("HealthLoss", dict));
		Ingame = JSONUtils.ParseString("Ingame", dict, Ingame);
		// Assigned after Ingame because the high-res name is Ingame with HighRes appended.
		HighResIngame = Ingame + "HighRes";
		sameTeamColliderScaleZ = JSONUtils.ParseFloat("SameTeamCollisionRadiusMultiplier", dict, 1.75f);
		
		healthBarYOffset = JSONUtils.ParseFloat("HealthBarOffset", dict, healthBarYOffset);
		if (dict.ContainsKey("PhysicsProperties")) {
			Physical = new PhysicsProperties(dict["PhysicsProperties"]);
		}

		canAttack = JSONUtils.ParseBool("CanAttack", dict, true);
		AOEAttackType = JSONUtils.ParseEnum("AOEAttackType", dict, DragonFire.AOEAttackType.No);
		AOEDamagePercentage = (MemFloat) JSONUtils.ParseFloat("AOEDamagePercentage", dict, 0.0f);
		AOEKnockbackPercentage = (MemFloat) JSONUtils.ParseFloat("AOEKnockbackPercentage", dict, 0.0f);
		baseAOERadius = (MemFloat2) JSONUtils.ParseFloat("AOERadius", dict, 0.0f);
		baseDamage = new IntRange(JSONUtils.ParseString("Damage", dict));
		baseAttackRange = JSONUtils.ParseFloat("AttackRange", dict, baseAttackRange);
		targetingType = JSONUtils.ParseEnum("TargetingType", dict, TargetingType.Ground);
		agroRangeMultiplier = JSONUtils.ParseFloat("AgroRangeMultiplier", dict, agroRangeMultiplier);
		baseTimeInBetweenAttacks = JSONUtils.ParseFloat("TimeInBetweenAttacks", dict, baseTimeInBetweenAttacks);
		RetreatDistanceFactor = JSONUtils.ParseFloat("RetreatDistanceFactor", dict, RetreatDistanceFactor);
		RetreatVelocityFactor = JSONUtils.ParseFloat("RetreatVelocityFactor", dict, RetreatVelocityFactor);
		WalkingAnimationThresholdFactor = JSONUtils.ParseFloat("WalkingAnimationThresholdFactor", dict,
			WalkingAnimationThresholdFactor);
		baseMaxVelocity = JSONUtils.ParseFloat("MaxVelocity", dict, baseMaxVelocity);
		baseChargedPowerRegenRate = JSONUtils.ParseFloat("ChargedPowerRegen", dict, baseChargedPowerRegenRate);
		ChargedPowerReticle = JSONUtils.ParseString("ChargedPowerReticle", dict, ChargedPowerReticle);
		baseKnockbackImpulse = new FloatRange(JSONUtils.ParseString("KnockbackImpulse", dict));
		knockbackAngleDeg = JSONUtils.ParseFloat("KnockbackAngleDeg", dict, knockbackAngleDeg);
		Tags = new HashSet<string>(JSONUtils.ToList("Tags", dict, Tags.ToList()));

		// A Projectile value that is not a JSON object leaves ProjectileConfig null, which makes
		// hasProjectile false.
		if (dict.ContainsKey("Projectile") && dict["Projectile"].Type == fsDataType.Object) {
			ProjectileConfig = new ProjectileConfig(dict["Projectile"]);
		}

		// The KnockbackPowerDamage key alone turns the power on. The other three knockback-power
		// keys are read only in that case, and otherwise those fields keep their default values.
		hasKnockbackPower = dict.ContainsKey("KnockbackPowerDamage");
		if (hasKnockbackPower) {
			knockbackPowerDamage = JSONUtils.ParseInt("KnockbackPowerDamage", dict, 20);
			knockbackPowerFreezeTime = JSONUtils.ParseFloat("KnockbackPowerFreezeTime", dict, 2.0f);
			knockbackPowerImpulse = JSONUtils.ParseInt("KnockbackPowerImpulse", dict, 150);
			knockbackPowerRadius = JSONUtils.ParseFloat("KnockbackPowerRadius", dict, 6.0f);
		}

		// Runs after Ingame is set, since both this and the sound bank derivation read it.
		nameAndTheme = ParseNameAndTheme(Ingame);

		string overrideSoundBankName = JSONUtils.ParseString("OverrideSoundBankName", dict, null);
		// A null or empty override falls back to deriving the bank name from Ingame. soundInfo is
		// then built from whichever name was chosen.
		if (String.IsNullOrEmpty(overrideSoundBankName)) {
			soundBankName = ParseSoundBankName(Ingame);
		}
		else {
			soundBankName = overrideSoundBankName;
		}

		soundInfo = new SoundInfo(soundBankName);

		// -1 is passed as the fallback for this key.
		preAttackDelay = JSONUtils.ParseFloat("PreAttackDelay", dict, -1);
	}
}
}
