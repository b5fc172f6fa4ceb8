using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterSound()
		{
			EngineHost.RegisterAsset("SceneSoundBanks", BuildSceneSoundBanks);
		}

		/// <summary>
		/// The sound banks each scene requires: the base bank in every scene, the tutorial's bank
		/// where the tutorial runs (the map, the avatar maker), the messages' bank where messages
		/// come (the map, the deck builder's tip, the phone's messages).
		/// </summary>
		private static Object BuildSceneSoundBanks()
		{
			SceneSoundBanks banks = ScriptableObject.CreateInstance<SceneSoundBanks>();
			banks.entries.Add(SceneBanks("ALL", SoundSettingsController.SoundBank_BASE));
			banks.entries.Add(SceneBanks("MapScene", TutorialLoadSoundBankDef.tutorialSoundBankName, IngameMessage.messagesSoundBankName));
			banks.entries.Add(SceneBanks("AvatarMakerScene", TutorialLoadSoundBankDef.tutorialSoundBankName));
			banks.entries.Add(SceneBanks("DeckBuilder", IngameMessage.messagesSoundBankName));
			banks.entries.Add(SceneBanks("PhoneUIScene", IngameMessage.messagesSoundBankName));
			return banks;
		}

		private static SceneSoundBanks.Entry SceneBanks(string sceneName, params string[] banks)
		{
			return new SceneSoundBanks.Entry { sceneName = sceneName, requiredSoundBanks = new List<string>(banks), fadingSoundBanks = new List<string>() };
		}
	}
}
