/*
 * Loads or unloads a sound bank on activation. Loading can first register the bank as persistently
 * required, and can add an exit requirement that holds the step open until the cache reports the
 * bank loaded. Unloading removes the persistent registration before unloading.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Loads or unloads a sound bank.
	/// </summary>
	public class TALoadSoundBank : TABehaviour<TutorialLoadSoundBankDef>
	{

	}
	
	[System.Serializable]
	public class TutorialLoadSoundBankDef : TutorialDef
	{
		public const string tutorialSoundBankName = "SoundBank_Tutorial";

		public bool load = true;
		public bool keepLoaded = true;
		public bool waitUntilLoaded;
		[UnityEngine.Tooltip ("By default, we manage the tutorial soundbank")]
		public string soundBankNameOptional;

		/// <summary>
		/// A null or empty optional name falls back to the tutorial bank constant, so leaving the
		/// field blank targets the tutorial bank.
		/// </summary>
		string soundBankName { get { return !string.IsNullOrEmpty (soundBankNameOptional) ? soundBankNameOptional : tutorialSoundBankName;} }
		
		override protected void ActivateInstantly()
		{
			if (load) {
				if (keepLoaded) {
					AssetBundleLoader.persistentRequiredSoundBanks.Add(soundBankName);
				}
				SoundBankCache.Load (soundBankName);
				if (waitUntilLoaded) {
					DelegateRequirement d = new DelegateRequirement (HasFinishedLoading);
					exitRequirements.Add(d);
				}
			} else {
				AssetBundleLoader.persistentRequiredSoundBanks.Remove(soundBankName);
				SoundBankCache.Unload (soundBankName);
			}
		}

		private bool HasFinishedLoading()
		{
			return SoundBankCache.IsLoaded (soundBankName);
		}
	}
}
