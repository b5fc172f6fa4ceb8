using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Two members of the Dragon Riders, each on a phone of their own over the same server: the
	/// new kid, who joins the team, and its leader.
	/// </summary>
	public class TeamChatTests : BehindTheLicenceTest
	{
		private const string Captain = "captain@example.com";

		private static void JoinTheDragonRiders()
		{
			TeamTests.ToTheTeamsPage();
			Press("SearchTab");
			RunUntil(() => GameObject.Find("SearchTeamName") != null);
			GameObject.Find("SearchTeamName").GetComponent<UnityEngine.UI.InputField>().text = "dragon";
			Press("SearchButton");
			Press("TeamEntry(Clone)");
			TeamTests.PressAndWait("JoinTeamButton");
			RunUntil(() => Touch.FindButton("NeutralButton") != null && TeamTests.Shown("Message") == "You joined Dragon Riders!");
			Press("NeutralButton");
			RunUntil(() => Object.FindObjectsOfType<TeamMemberEntry>().Length == 2);
		}

		private static DonateMessage RequestOf(string name)
		{
			return Object.FindObjectsOfType<DonateMessage>().FirstOrDefault(r => r.isActiveAndEnabled && r.title.Text == name + " is asking for cards");
		}

		/// <summary>
		/// The player asks for Cowboys through the request popup.
		/// </summary>
		private static void RequestCowboys()
		{
			RunUntil(() => Game.Server.Backend.Requests.Any(r => r.EndsWith("/team/requests")));
			RunFrames(5);
			Press("RequestCardsButton");
			RunUntil(() => Object.FindObjectsOfType<CardRequestSlot>().Any(slot => slot.cardUI != null && slot.cardUI.Card.config.Id == 4) && !MenuManager.IsDoingTransition(false));
			Touch.Press(Object.FindObjectsOfType<CardRequestSlot>().First(slot => slot.cardUI != null && slot.cardUI.Card.config.Id == 4).cardUI.gameObject);
			RunUntil(() => Touch.FindButton("NeutralButton") != null && TeamTests.Shown("Message") == "Your card request is posted.");
			Press("NeutralButton");
		}

		/// <summary>
		/// The chat's messages as listed, oldest first.
		/// </summary>
		private static string[] Listed()
		{
			return Object.FindObjectsOfType<ChatMessage>().Where(m => m.isActiveAndEnabled).Select(m => m.message.Text).ToArray();
		}

		/// <summary>
		/// The player writes in the chat, in a later second than the message before: the chat tells
		/// a newer message by its time, which the server keeps in whole seconds.
		/// </summary>
		private static void Write(string text)
		{
			long second = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			while (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() == second)
			{
				RunFrames(1);
			}
			Press("WriteMessageButton");
			TouchScreenKeyboard.current.Type(text);
			RunUntil(() => Listed().Contains(text));
		}

		/// <summary>
		/// The new kid writes in the chat; the leader reads the message, answers it, then looks at
		/// the team, its logo, and at the new kid in it, its avatar. The new kid reads the answer,
		/// each message listed once however often the chat is read, and writes twice more.
		/// </summary>
		[Fact]
		public void AMessageOfTheNewKidIsReadByTheLeader()
		{
			JoinTheDragonRiders();
			Press("WriteMessageButton");
			TouchScreenKeyboard.current.Type("Hello riders!");
			RunUntil(() => Object.FindObjectsOfType<ChatMessage>().Any(m => m.isActiveAndEnabled && m.message.Text == "Hello riders!"));

			Start(NewRunFolder(), true);
			TeamTests.ToTheTeamsPage(Captain);
			RunUntil(() => Object.FindObjectsOfType<ChatMessage>().Any(m => m.isActiveAndEnabled && m.message.Text == "Hello riders!"));
			Assert.Equal("New Kid", Object.FindObjectsOfType<ChatMessage>().Single(m => m.isActiveAndEnabled).playerName.Text);
			Write("Welcome, kid!");
			TeamTests.PressAndWait("TeamInfoButton");
			RunUntil(() => Object.FindObjectOfType<TeamInfoPopup>() != null && Object.FindObjectOfType<TeamInfoPopup>().teamLogo.sprite != null
				&& Object.FindObjectOfType<TeamInfoPopup>().GetComponentsInChildren<TeamMemberEntry>().Length == 2);
			Touch.Press(Object.FindObjectOfType<TeamInfoPopup>().GetComponentsInChildren<TeamMemberEntry>().Single(m => m.playerName.Text == "New Kid").gameObject);
			RunUntil(() => Object.FindObjectOfType<TeamMemberInfoPopup>() != null && Object.FindObjectOfType<TeamMemberInfoPopup>().playerAvatar.characterContainer.gameObject.activeSelf);

			Start(NewRunFolder(), true);
			TeamTests.ToTheTeamsPage();
			RunUntil(() => Listed().Contains("Welcome, kid!"));
			RunFrames(700);
			Assert.Equal(new[] { "Hello riders!", "Welcome, kid!" }, Listed());
			Write("Thanks!");
			Write("See you in battle!");
			RunFrames(350);
			Assert.Equal(new[] { "Hello riders!", "Welcome, kid!", "Thanks!", "See you in battle!" }, Listed());
		}

		/// <summary>
		/// A message with accented letters, as a French player writes it, is listed as written.
		/// </summary>
		[Fact]
		public void AMessageWithAccentedLettersIsListedAsWritten()
		{
			JoinTheDragonRiders();
			Press("WriteMessageButton");
			TouchScreenKeyboard.current.Type("Salut à tous, l'équipe !");
			RunUntil(() => Listed().Length == 1);
			Assert.Equal(new[] { "Salut à tous, l'équipe !" }, Listed());
		}

		/// <summary>
		/// The new kid asks for Cowboys; the leader gives one of its two and, with that request
		/// still open, asks for Cowboys too; the new kid, now with three, gives one back and says
		/// thanks in the chat, below the requests.
		/// </summary>
		[Fact]
		public void CardsAreAskedForAndGivenBothWays()
		{
			JoinTheDragonRiders();
			RequestCowboys();

			Start(NewRunFolder(), true);
			TeamTests.ToTheTeamsPage(Captain);
			RunUntil(() => RequestOf("New Kid") != null && RequestOf("New Kid").youHaveText.Text.EndsWith(">2</color>/5"));
			Touch.Press(RequestOf("New Kid").donateButton);
			RunUntil(() => RequestOf("New Kid").progressText.Text == "1/10");
			Assert.EndsWith(">1</color>/5", RequestOf("New Kid").youHaveText.Text);
			RequestCowboys();

			Start(NewRunFolder(), true);
			TeamTests.ToTheTeamsPage();
			RunUntil(() => RequestOf("Captain Ember") != null && RequestOf("New Kid") != null);
			Assert.Equal("1/10", RequestOf("New Kid").progressText.Text);
			Assert.EndsWith(">3</color>/5", RequestOf("Captain Ember").youHaveText.Text);
			Touch.Press(RequestOf("Captain Ember").donateButton);
			RunUntil(() => RequestOf("Captain Ember").progressText.Text == "1/10");
			Assert.EndsWith(">2</color>/5", RequestOf("Captain Ember").youHaveText.Text);
			Write("Thanks for the Cowboy!");
		}
	}
}
