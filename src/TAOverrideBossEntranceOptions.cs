/*
 * Tutorial action that builds a BossEntranceAndDeath.Options from its four flags and stores it in
 * the static optionsOverride. It replaces any earlier override, which affects every later boss
 * entrance that reads it.
 */
using System;

using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAOverrideBossEntranceOptions : TABehaviour <TutorialOverrideBossEntranceOptionsDef>
	{
	}

	[Serializable]
	public class TutorialOverrideBossEntranceOptionsDef : TutorialDef
	{
		public bool triggeredByCutscene;
		public bool showHighlights = true;
		public bool interruptSequence = true;
		public bool spawnedByCharacter = true;

		protected override void ActivateInstantly()
		{
			BossEntranceAndDeath.Options options = new BossEntranceAndDeath.Options();
			options.showHighlights = showHighlights;
			options.interruptSequence = interruptSequence;
			options.spawnedByCharacter = spawnedByCharacter;
			options.triggeredByCutscene = triggeredByCutscene;

			BossEntranceAndDeath.optionsOverride = options;
		}
	}
}
