using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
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
		internal static void OpenThePhone()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PhoneButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is PhoneUIMenuState && Touch.FindButton("SettingsApp") != null);
		}

		[Fact]
		public void TheSettingsTurnTheMusicOffAndShowTheCredits()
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

			Press("CreditsButton");
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<CreditsMember>().Length == 4);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<CreditsMember>(), m => m.GetComponent<DragonFireText>().Text == "Lead Programmer - B. Programmer");
		}

		[Fact]
		public void ANewSkinColourAndEyesAreSavedOnClientAndServer()
		{
			OpenThePhone();
			Press("AvatarMakerApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is AvatarMakerMenuState && !MenuManager.IsDoingTransition(false), 6000);
			Color skin = new Color(0.75f, 0.5f, 0.25f);

			Touch.Press(UnityEngine.Object.FindObjectsOfType<SkinColorPaletteItem>().Single(i => i.colorImage.color == skin).gameObject);
			Press("FaceTab");
			Touch.Press(UnityEngine.Object.FindObjectsOfType<AvatarPiece>().Single(p => p.config != null && p.config.nameKey == "RoundEyes").gameObject);
			Material hero = AvatarMakerMenuState.instance.maleHero.GetComponentInChildren<MeshRenderer>().sharedMaterials[0];
			Assert.Equal(skin, hero.GetColor(GearCustomizer.ColorCProperty));
			Press("HomeButton");
			Press("PositiveButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && MapManager.Instance != null, 6000);
			RunFrames(50);

			Assert.Equal(skin, ClientMetaGame.MetaPlayer.skinColor);
			Assert.Contains(ClientMetaGame.MetaPlayer.AvatarCustomization, p => p.nameKey == "RoundEyes");
			JObject avatar = (JObject)Game.Server.Backend.GetPlayerData(Email)["avatar"];
			Assert.Equal(0xBF7F3F, (int)avatar["skin_color"]);
			Assert.Equal(new[] { 1555, 1556 }, avatar["outfit"].Select(p => (int)p["id"]).OrderBy(id => id));
		}

		[Fact]
		public void TheAvatarMakerShowsTheIconsOfThePiecesNotWorn()
		{
			OpenThePhone();
			Press("AvatarMakerApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is AvatarMakerMenuState && !MenuManager.IsDoingTransition(false), 6000);
			Press("FaceTab");
			AvatarPiece eyes = UnityEngine.Object.FindObjectsOfType<AvatarPiece>().Single(p => p.config != null && p.config.nameKey == "RoundEyes");

			Assert.DoesNotContain(eyes.config, ClientMetaGame.MetaPlayer.AvatarCustomization);
			Assert.True(eyes.pieceIcon.color.a > 0f);
		}
	}
}
