using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// A wave of a scroll level: the enemy cards that come onto the field at x, delay seconds
		/// after the game starts.
		/// </summary>
		private sealed class Wave
		{
			/// <summary>
			/// World x of the wave's spawn action.
			/// </summary>
			public float x;
			public float delay;
			public int[] cards;
		}

		/// <summary>
		/// The boss card that ends each level: the level is won once it is killed.
		/// </summary>
		private const int ScrollBoss = 11;

		/// <summary>
		/// The map's scroll levels by their scene's name, each with its waves; the last brings the
		/// boss.
		/// </summary>
		private static readonly Dictionary<string, Wave[]> ScrollLevels = new Dictionary<string, Wave[]>
		{
			["Level_Episode1_Gen_1"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 3 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 5, 2, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Gen_2"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 4 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 7, 8, 4 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Mys_3"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 6, 7 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 8, 6, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Sci_4"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 3 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 5, 2, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Adv_5"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 4 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 7, 8, 4 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Fan_6"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 6, 7 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 8, 6, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Gen_7"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 3 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 5, 2, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Mys_8"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 4 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 7, 8, 4 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Sci_9"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 6, 7 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 8, 6, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Adv_10"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 3 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 5, 2, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Fan_11"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 2, 4 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 7, 8, 4 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
			["Level_Episode1_Gen_12"] = new[] { new Wave { x = 8f, delay = 1f, cards = new[] { 6, 7 } }, new Wave { x = 14f, delay = 8f, cards = new[] { 8, 6, 3 } }, new Wave { x = 18f, delay = 12f, cards = new[] { ScrollBoss } } },
		};

		private static void RegisterScroll()
		{
			foreach (KeyValuePair<string, Wave[]> level in ScrollLevels)
			{
				// Each lambda captures the array of its own level.
				Wave[] waves = level.Value;
				// The level is built later, through this lambda, from that array.
				EngineHost.RegisterScene(level.Key, () => BuildScrollLevel(waves));
			}
			EngineHost.RegisterScene("BattleResultPopup", BuildBattleResultPopup);
		}

		/// <summary>
		/// A scroll level: its config and loader (which adds BattleScene once loaded), the boss
		/// entrance and death sequences, a start trigger whose spawn actions bring the waves, and
		/// the boss's death that finishes the level.
		/// </summary>
		private static void BuildScrollLevel(Wave[] waves)
		{
			new GameObject("ScrollBattleConfig").AddComponent<ScrollBattleConfig>();

			BossEntranceAndDeath sequences = new GameObject("BossEntranceAndDeath").AddComponent<BossEntranceAndDeath>();
			sequences.translationToBoss = Curve();
			sequences.translationFromBoss = Curve();
			sequences.translationToPlayer = Curve();
			BuildBossCutscene();

			GameObject triggers = new GameObject("LevelTriggers");
			StartTrigger start = new GameObject("StartTrigger").AddComponent<StartTrigger>();
			// The triggers object is created at the origin. So the world x set on each spawn
			// action below equals the wave's x.
			start.transform.SetParent(triggers.transform, false);
			// Spawn actions follow the order of the waves. With no waves, the start trigger has no
			// actions, and the level still ends only when the boss is killed.
			for (int i = 0; i < waves.Length; i++)
			{
				// Numbered from 1: three waves give SpawnAction1 to SpawnAction3.
				SpawnAction spawn = new GameObject("SpawnAction" + (i + 1)).AddComponent<SpawnAction>();
				spawn.transform.SetParent(triggers.transform, false);
				spawn.transform.position = new Vector3(waves[i].x, 0f, 0f);
				foreach (int card in waves[i].cards)
				{
					// Each card gets an empty level data list rather than none.
					spawn.CardSerializedList.Add(new CardSerializedData { cardId = card, levelData = new List<CardLevel>() });
				}
				// All waves hang off the one start trigger, each with its own delay: 1, 8 and 12
				// seconds in every level above.
				start.levelActions.Add(new LevelTrigger.Entry { action = spawn, delay = waves[i].delay });
			}

			UnitTrigger bossKilled = new GameObject("BossKilledTrigger").AddComponent<UnitTrigger>();
			bossKilled.transform.SetParent(triggers.transform, false);
			bossKilled.condition = UnitTriggerBase.Condition.Killed;
			// The same ScrollBoss id is the card of each level's last wave, so the killed boss and
			// the trigger stay matched through the one constant.
			bossKilled.id = ScrollBoss;
			FinishAction finish = new GameObject("FinishAction").AddComponent<FinishAction>();
			finish.transform.SetParent(triggers.transform, false);
			// No delay is given for the finish.
			bossKilled.levelActions.Add(new LevelTrigger.Entry { action = finish });
		}

		private static AnimationCurve Curve()
		{
			// A Keyframe made from a time and a value has flat tangents, so this curve eases in
			// and out. It gives 0 at 0, 0.5 at 0.5 and 1 at 1.
			return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}
	}
}
