using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The phone as the player meets it: opened from the map's top bar, its settings and its
	/// avatar maker.
	/// </summary>
	public class PhoneTests : BehindTheLicenceTest
	{
		private static void OpenThePhone()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PhoneButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is PhoneUIMenuState && Touch.FindButton("SettingsApp") != null);
		}

		[Fact]
		public void MusicTurnedOffInTheSettingsStaysOff()
		{
			OpenThePhone();
			Press("SettingsApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is SettingsMenuState);
			RunFrames(10);

			Press("MusicOnButton");
			RunFrames(10);

			Assert.Equal(0f, PlayerPrefs.GetFloat("MusicOn", 1f));
			Assert.False(OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.isMusicOn);
			Assert.Equal(0f, AkSoundEngine.rtpcValues["Music_Volume"]);
			Assert.NotNull(Touch.FindButton("MusicOffButton"));
			Assert.Null(Touch.FindButton("MusicOnButton"));
		}
	}
}
