/*
 * Sets single-player mode, then loads a battle level or plain scene by id and holds the step until
 * the stage loads. With forceSceneTransition, the menu manager's current level override is passed
 * instead of this step's FSM.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Load a scene.
	/// </summary>
	public class TASceneTransition : TABehaviour<TutorialSceneTransitionDef>
	{
	}

	[System.Serializable]
	public class TutorialSceneTransitionDef : TutorialDef
	{
		public bool battleLevel;
		public string levelId;
		public bool forceSceneTransition;

		override protected void ActivateInstantly()
		{
            LevelLoader.gameSettings.Mode = GameMode.SinglePlayer;
            IOverrideLevelLoading fsmOrNull = forceSceneTransition ? MenuManager.currentLevelOverride : fsm;
			if (battleLevel) {
				LevelLoader.LoadBattleLevel(levelId, fsmOrNull);
			} else {
				LevelLoader.LoadScene(levelId, fsm:fsmOrNull);
			}
			var d =  new StageLoadedRequirement();
			exitRequirements.Add(d);
		}
	}
}
