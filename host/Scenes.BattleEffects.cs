using System.Reflection;
using PrivoTro.DragonFire;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterBattleEffects()
		{
			foreach (string effect in new[] { "BloodSplatterSmallPowerFX", "BloodSplatterMediumPowerFX", "BloodSplatterPowerFX", "CardPoofOncePowerFX", "ChargeActivateOncePowerFX", "LightningTargetHitOnceFX", "HeroSpellcastOnceFX", "CratePoofFX", "CardReadyHaloFXUI", "CardReadyParticlesFXUI", "CardGlow" })
			{
				EngineHost.RegisterAsset(effect, () => new GameObject("Effect"));
			}
			EngineHost.RegisterAsset("FloatingText", BuildFloatingText);
			EngineHost.RegisterAsset("ChargedPowerMeter", BuildChargedPowerMeter);
			EngineHost.RegisterAsset("BattlefieldPortrait2", BuildBattlefieldPortrait);
			EngineHost.RegisterAsset("SlowdownIconEffect", BuildSlowdownIcon);
			EngineHost.RegisterAsset("AttackBoostIconEffect", BuildAttackBoostIcon);
			EngineHost.RegisterAsset("HeroCardUI", BuildHeroCard);
			EngineHost.RegisterAsset("HeroCardUIWithFiller", BuildHeroCard);
		}

		/// <summary>
		/// The number a unit's damage or healing shows over it, and its animator.
		/// </summary>
		private static GameObject BuildFloatingText()
		{
			GameObject go = new GameObject("FloatingText", typeof(RectTransform));
			go.AddComponent<Animator>();
			go.AddComponent<FloatingText>().text = Child<TextMeshProUGUI>(go, "Text");
			return go;
		}

		/// <summary>
		/// The ring under a unit that fills as its charged power charges, with its sparkles.
		/// </summary>
		private static GameObject BuildChargedPowerMeter()
		{
			GameObject go = new GameObject("ChargedPowerMeter");
			ChargedPowerMeter meter = go.AddComponent<ChargedPowerMeter>();
			meter.meter = Child<Image>(go, "Meter");
			meter.meterEndSparklesContainer = Child<ParticleSystem>(go, "SparklesContainer");
			meter.meterEndSparkles = Child<ParticleSystem>(meter.meterEndSparklesContainer.gameObject, "Sparkles");
			return go;
		}

		/// <summary>
		/// The bubble over a unit whose charged power is ready: its picture, glow and animator.
		/// </summary>
		private static GameObject BuildBattlefieldPortrait()
		{
			GameObject go = Canvas("BattlefieldPortrait");
			Portrait portrait = go.AddComponent<Portrait>();
			GameObject bubble = Child(go, "Portrait");
			Serialized(portrait, "portrait", bubble);
			Serialized(portrait, "portraitImage", Child<Image>(bubble, "Image"));
			Serialized(portrait, "glow", Child(bubble, "Glow"));
			Serialized(portrait, "animator", go.AddComponent<Animator>());
			return go;
		}

		/// <summary>
		/// A unit's slowdown mark in its icon container: the fill that drains as the slowdown ends.
		/// </summary>
		private static GameObject BuildSlowdownIcon()
		{
			GameObject go = new GameObject("SlowdownIcon", typeof(RectTransform));
			SlowdownIcon icon = go.AddComponent<SlowdownIcon>();
			IconAnimator(icon);
			Serialized(icon, "image", Child<Image>(go, "Image"));
			return go;
		}

		/// <summary>
		/// A unit's attack boost mark in its icon container: the boost's amount and its arrow.
		/// </summary>
		private static GameObject BuildAttackBoostIcon()
		{
			GameObject go = new GameObject("AttackBoostIcon", typeof(RectTransform));
			AttackBoostIcon icon = go.AddComponent<AttackBoostIcon>();
			IconAnimator(icon);
			Serialized(icon, "text", Child<TextMeshProUGUI>(go, "Text"));
			Serialized(icon, "image", Child<Image>(go, "Image"));
			return go;
		}

		/// <summary>
		/// The animator a unit's icon is shown and sent away by, a field of the icons' base class.
		/// </summary>
		private static void IconAnimator(FloatingIcon icon)
		{
			typeof(FloatingIcon).GetField("animator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(icon, icon.gameObject.AddComponent<Animator>());
		}

		/// <summary>
		/// The hero's card: a card whose face shows the player's name and level, and the player's
		/// hero dressed in its gear.
		/// </summary>
		private static GameObject BuildHeroCard()
		{
			GameObject go = BuildCard<HeroCardUI>();
			HeroCardUI card = go.GetComponent<HeroCardUI>();
			card.cardFrameCanvas = Child<Canvas>(card.frontFace.gameObject, "CardFrame");
			card.background = Child<Image>(card.cardFrameCanvas.gameObject, "Background");
			card.frame = Child<Image>(card.cardFrameCanvas.gameObject, "Frame");
			card.LevelTop = Child<DragonFireText>(card.frontFace.gameObject, "LevelTop");
			card.hero = AvatarHero<CardViewHero>(card.frontFace.gameObject, "Hero");
			return go;
		}
	}
}
