using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The texts the game shows, and the language a player picks in the phone's settings.
	/// </summary>
	public class LanguageTests : BehindTheLicenceTest
	{
		private static string FirstLevelTitle()
		{
			Press("ContinueButton");
			RunUntil(() => GameObject.Find("Level_Episode1_Gen_1") != null);
			Touch.Press(GameObject.Find("Level_Episode1_Gen_1").GetComponentInChildren<ClickableNode>().gameObject);
			RunUntil(() => Touch.FindButton("PlayButton") != null);
			return GameObject.Find("PreBattlePopup/Title").GetComponent<DragonFireText>().Text;
		}

		[Fact]
		public void FrenchPickedOnTheDropdownShowsInTheSettingsAndOnTheMapAndIsKeptOnTheNextRun()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PhoneButton");
			Press("SettingsApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is SettingsMenuState);
			RunFrames(10);
			SettingsMenu settings = UnityEngine.Object.FindObjectOfType<SettingsMenu>();
			Assert.Equal("English", settings.SelectedLanguageLabel.Text);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<NotificationItem>(), n => n.notifDescription.Text == "The shop has new items");

			Press("LanguageDropdown");
			// Single: only the open dropdown's list has an active "French" label.
			Text french = UnityEngine.Object.FindObjectsOfType<Text>().Single(t => t.gameObject.activeInHierarchy && t.text == "French");
			Touch.Press(french.GetComponentInParent<Toggle>().gameObject);
			RunFrames(10);

			Assert.Equal("Français", settings.SelectedLanguageLabel.Text);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<NotificationItem>(), n => n.notifDescription.Text == "La boutique a de nouveaux articles");
			// The dropdown has closed after the pick.
			Assert.Null(Touch.FindButton("Item 0: English"));
			Press("HomeButton");
			Press("PhoneHomeButton");
			Assert.Equal("Épisode 1 : niveau 1 sur 1", FirstLevelTitle());

			// A new run on the same data folder: the language must come back from what the first
			// run kept.
			Start(Path.GetDirectoryName(Application.persistentDataPath), true);
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
			Assert.Equal(LocalizationManager.Lang.French, LocalizationManager.Instance.SelectedLanaguage);
			Assert.Equal("Épisode 1 : niveau 1 sur 1", FirstLevelTitle());
		}

		/// <summary>
		/// The keys named in src/ and the data, and those the game builds from its configs, read
		/// once the map is up with every text loaded.
		/// </summary>
		[Fact]
		public void EveryKeyNamedInTheCodeOrBuiltFromTheConfigsHasItsEnglishText()
		{
			LogInToTheMap();
			string root = AppContext.BaseDirectory;
			// Walks up from the test output to the folder holding src. If there is none,
			// GetDirectoryName reaches null and Path.Combine throws.
			while (!Directory.Exists(Path.Combine(root, "src")))
			{
				root = Path.GetDirectoryName(root);
			}
			// Keys must end in a letter or digit, so a prefix such as "DF_NAME_" that is joined to
			// a name is not taken as a key.
			Regex literal = new Regex("\"(DF_[A-Z0-9_]*[A-Z0-9])\"");
			IEnumerable<string> lines = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories).SelectMany(File.ReadLines)
				.Where(line => !line.TrimStart().StartsWith("//"))
				.Concat(Directory.GetFiles(Path.Combine(root, "data"), "*.json", SearchOption.AllDirectories).SelectMany(File.ReadLines));
			LocalizationManager texts = LocalizationManager.Instance;
			List<string> shown = lines.SelectMany(line => literal.Matches(line).Select(m => texts.GetText(m.Groups[1].Value))).ToList();
			foreach (CardConfig card in CardConfigs.GetCardConfigs().Values)
			{
				shown.AddRange(new[] { texts.GetCardNameText(card), texts.GetCardDescriptionText(card), card.classNameText, ThemeUtil.GetThemeName(card.theme), CardItemUtil.GetRarityNameText(CardItemUtil.GetRarity(card.rarityLevel)) });
			}
			shown.AddRange(HeroEquippableItemConfigs.GetEquippableItemConfigs().Select(item => texts.GetText("DF_NAME_" + item.nameKey)));
			shown.AddRange(LevelConfigs.GetLevelConfigs().Select(level => texts.GetText("DF_EPISODE_TITLE_" + level.episodeIndex)));
			shown.AddRange(Enum.GetValues(typeof(TeamMember.Rank)).Cast<TeamMember.Rank>().Select(rank => texts.GetText(TeamMember.RankToLockKey(rank))));
			shown.AddRange(Enum.GetValues(typeof(TeamInfo.TeamType)).Cast<TeamInfo.TeamType>().Select(type => texts.GetText(TeamInfo.GetTeamTypeLocKey(type))));

			// Guards against a scan that finds nothing and passes with an empty list.
			Assert.True(shown.Count > 300);
			// Texts starting "MISSING:" mark keys with no English text. Each is listed once.
			Assert.Empty(shown.Where(text => text.StartsWith("MISSING:")).Distinct());
		}
	}
}
