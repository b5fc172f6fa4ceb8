/*
 * Stores static avatar-maker setup in first-time intro mode before loading the avatar maker scene
 * with this step's FSM. It then holds the step until a stage-loaded requirement is met.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Load a scene.
	/// </summary>
	public class TASceneAvatarIntro : TABehaviour<TutorialSceneAvatarIntroDef>
	{
	}

	[System.Serializable]
	public class TutorialSceneAvatarIntroDef : TutorialDef
	{
		override protected void ActivateInstantly()
		{
			AvatarMakerMenuState.InitializationData avatarData = new AvatarMakerMenuState.InitializationData();
			avatarData.mode = AvatarMakerMode.FirstTimeIntro;

			AvatarMakerMenuState.initializationData = avatarData;
			LevelLoader.LoadScene("AvatarMakerScene", fsm:fsm);
			var d =  new StageLoadedRequirement();
			exitRequirements.Add(d);
		}
	}
}
