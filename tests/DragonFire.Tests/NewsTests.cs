using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The in-game news the server gives: the popup on the map and the phone's news app.
	/// </summary>
	public class NewsTests : BehindTheLicenceTest
	{
		private const string Message = "The daily shop has new cards every day. Come and see what is in it today!";

		/// <summary>
		/// GameObject.Find returns only active objects, so a null result and an inactive popup both
		/// count as not shown.
		/// </summary>
		private static bool NewsShown()
		{
			GameObject popup = GameObject.Find("InGameNewsPopup");
			return popup != null && popup.activeInHierarchy;
		}

		private static void BackOnTheMap()
		{
			// Going to the deck builder and back enters the map again, which is when the news can
			// show.
			DeckBuilderTests.ToTheDeckBuilder();
			Press("BackButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);
			// Gives the popup frames to appear before the caller asserts that it did not.
			RunFrames(60);
		}

		[Fact]
		public void TheNewsPopupShowsOnceOnTheMapAndDontShowAgainIsKept()
		{
			LogIn("dragonfire");
			Press("TapToContinue");
			// The offer popup comes first, and the news shows only after it is closed.
			RunUntil(() => MenuManager.instance.GetTopmostState() is OfferPopup && !MenuManager.IsDoingTransition(false));
			Press("CloseButton");
			RunUntil(() => NewsShown() && !MenuManager.IsDoingTransition(false));
			Assert.Equal(new[] { Message }, Object.FindObjectsOfType<InGameNewsPanel>().Select(p => p.GetComponentInChildren<DragonFireText>().Text));
			Press("DontShowToggle");
			Press("NewsCloseButton");
			RunUntil(() => !NewsShown());

			// Not again while the cool-down runs, nor once it is over, as the player chose.
			BackOnTheMap();
			Assert.False(NewsShown());
			// Clears the cool-down, so the next visit is held back only by the "don't show"
			// choice.
			ClientMetaGame.MetaPlayer.inGameNewsData.newsTimeStamp = 0;
			BackOnTheMap();
			Assert.False(NewsShown());
			// The choice is kept in PlayerPrefs under the news entry's key, as 1.
			Assert.Equal(1, PlayerPrefs.GetInt("IGN_DONT_SHOW_daily_shop_opens"));
		}

		[Fact]
		public void TheNewsAppOpensFromThePhoneAndShowsTheNews()
		{
			LogInToTheMap();
			Press("PhoneButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is PhoneUIMenuState && Touch.FindButton("NewsApp") != null);
			Press("NewsApp");
			PhoneUIInGameNewsView view = Object.FindObjectOfType<PhoneUIInGameNewsView>();
			RunUntil(() => view.visible);
			Assert.Equal(new[] { Message }, view.GetComponentsInChildren<InGameNewsPanel>().Select(p => p.GetComponentInChildren<DragonFireText>().Text));
			Assert.Equal("News", GameObject.Find("TopBarText").GetComponent<DragonFireText>().Text);
		}
	}
}
