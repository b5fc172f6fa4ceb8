using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterBoss()
		{
			EngineHost.RegisterAsset("BossNamePrefab", BuildBossName);
		}

		/// <summary>
		/// A level's boss cutscene: a standalone tutorial FSM whose step sets the boss entrance
		/// options, so the boss that comes with the last wave makes its entrance (camera on the
		/// boss, its entrance animation and name banner, then the fight).
		/// </summary>
		private static void BuildBossCutscene()
		{
			TutorialFSM cutscene = new GameObject("BossCutscene").AddComponent<TutorialFSM>();
			cutscene.standAlone = true;
			TAOverrideBossEntranceOptions options = new GameObject("OverrideBossEntranceOptions").AddComponent<TAOverrideBossEntranceOptions>();
			options.transform.SetParent(cutscene.transform, false);
			options.actionDef = new TutorialOverrideBossEntranceOptionsDef { interruptSequence = false, spawnedByCharacter = false };
		}

		/// <summary>
		/// The boss's name banner: its text, and the animation whose events say when the name goes
		/// and when the banner is done.
		/// </summary>
		private static GameObject BuildBossName()
		{
			GameObject go = new GameObject("BossName", typeof(RectTransform));
			BossName banner = go.AddComponent<BossName>();
			banner.nameText = Child<DragonFireText>(go, "NameText");
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.AddState("Show", 1.5f);
			controller.AddEvent("Show", 1f, "OnAnimationNameDisappear");
			controller.AddEvent("Show", 1.5f, "OnAnimationFinished");
			banner.animator = go.AddComponent<Animator>();
			banner.animator.runtimeAnimatorController = controller;
			return go;
		}
	}
}
