using System.Collections.Generic;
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
	/// Behind the licence step, a player who has finished the tutorial goes from the map to the
	/// PvP hub and scrolls to its teams page.
	/// </summary>
	public class TeamTests : BehindTheLicenceTest
	{
		internal static void ToTheTeamsPage(string email = Email)
		{
			LogInToTheMap(email);
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("BoardGameStoreButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene" && !MenuManager.IsDoingTransition(false));
			Press("PrevButton");
			RunUntil(() => Object.FindObjectOfType<TeamsView>().visible);
		}

		/// <summary>
		/// Once the popups above have gone, a press whose processing popup the answer replaces.
		/// </summary>
		internal static void PressAndWait(string button)
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press(button);
		}

		private static void Type(string field, string text)
		{
			RunUntil(() => GameObject.Find(field) != null);
			GameObject.Find(field).GetComponent<InputField>().text = text;
		}

		internal static string Shown(string name)
		{
			return GameObject.Find(name).GetComponent<DragonFireText>().Text;
		}

		/// <summary>
		/// The player names a team, picks the last logo and creates it, then sees the team.
		/// </summary>
		private static void CreateATeam()
		{
			ToTheTeamsPage();
			Press("CreateTab");
			Type("TeamName", "Fire Team");
			Type("TeamDescription", "We play every day.");
			Press("SelectLogoButton");
			Press("TeamLogoEntry(Clone)");
			PressAndWait("CreateTeamButton");
			Press("NeutralButton");
			RunUntil(() => Object.FindObjectOfType<TeamMemberEntry>() != null);
		}

		[Fact]
		public void APlayerCreatesATeamAndLeadsIt()
		{
			CreateATeam();
			Assert.Equal("Fire Team", Shown("TeamName"));
			TeamMemberEntry leader = Object.FindObjectOfType<TeamMemberEntry>();
			Assert.Equal("New Kid", leader.playerName.Text);
			Assert.Equal("Leader", leader.teamRankText.Text);
			Assert.Equal(2, Teams.Instance.teams.GetTeamLocal().logoId);
		}

		/// <summary>
		/// The leader of a team of one leaves it: Yes, the processing popup, then the result's OK.
		/// </summary>
		[Fact]
		public void ALeaderLeavesTheTeamAndIsBackWithoutOne()
		{
			CreateATeam();
			List<string> exceptions = LoggedExceptions();
			Press("TeamInfoButton");
			PressAndWait("LeaveTeamButton");
			Press("PositiveButton");
			RunUntil(() => Touch.FindButton("NeutralButton") != null && Shown("Message") == "You have left the team.");
			Press("NeutralButton");

			RunUntil(() => !MenuManager.IsDoingTransition(false) && !(MenuManager.instance.GetTopmostState() is Popup));
			Assert.False(Teams.Instance.HasTeam());
			Assert.NotNull(Touch.FindButton("CreateTab"));
			Assert.Empty(exceptions);
		}

		[Fact]
		public void TheTeamInfoOfATeamWhoseMembersAreKnownShowsTheSumOfTheirDonations()
		{
			CreateATeam();
			TeamInfo team = Teams.Instance.teams.GetTeamLocal();
			Assert.NotEmpty(team.GetMembers());
			Press("TeamInfoButton");
			RunUntil(() => Object.FindObjectOfType<TeamInfoPopup>() != null && !MenuManager.IsDoingTransition(false));
			Assert.Equal(team.GetMembersSorted().Sum(m => m.donated).ToString(), Object.FindObjectOfType<TeamInfoPopup>().donationsText.Text);
		}

		[Fact]
		public void APlayerFindsAnOpenTeamAndJoinsIt()
		{
			ToTheTeamsPage();
			Press("SearchTab");
			Type("SearchTeamName", "dragon");
			Press("SearchButton");
			Press("TeamEntry(Clone)");
			RunUntil(() => Object.FindObjectOfType<TeamMemberEntry>() != null);
			Assert.Equal("Dragon Riders", Shown("TeamName"));
			Assert.Equal("Captain Ember", Object.FindObjectOfType<TeamMemberEntry>().playerName.Text);
			PressAndWait("JoinTeamButton");
			RunUntil(() => Touch.FindButton("NeutralButton") != null && Shown("Message") == "You joined Dragon Riders!");
			Press("NeutralButton");

			RunUntil(() => Object.FindObjectsOfType<TeamMemberEntry>().Length == 2);
			Assert.Equal("Dragon Riders", Shown("TeamName"));
			Assert.Contains(Object.FindObjectsOfType<TeamMemberEntry>(), m => m.playerName.Text == "New Kid" && m.teamRankText.Text == "Member");
		}

		[Fact]
		public void ACardRequestShowsInTheTeamChat()
		{
			CreateATeam();
			// The chat reads the team's requests every ten seconds; the first answer lets the
			// player ask for cards.
			RunUntil(() => Game.Server.Backend.Requests.Any(r => r.EndsWith("/team/requests")));
			RunFrames(5);
			Press("RequestCardsButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is RequestCardsPopup && !MenuManager.IsDoingTransition(false));
			RunUntil(() => Object.FindObjectsOfType<CardRequestSlot>().Any(slot => slot.cardUI != null && slot.cardUI.Card.config.Id == 3));
			Touch.Press(Object.FindObjectsOfType<CardRequestSlot>().First(slot => slot.cardUI != null && slot.cardUI.Card.config.Id == 3).cardUI.gameObject);
			RunUntil(() => Touch.FindButton("NeutralButton") != null && Shown("Message") == "Your card request is posted.");
			Press("NeutralButton");

			RunUntil(() => Object.FindObjectOfType<DonateMessage>() != null);
			DonateMessage request = Object.FindObjectOfType<DonateMessage>();
			Assert.Equal("New Kid is asking for cards", request.title.Text);
			Assert.Equal("0/10", request.progressText.Text);
		}
	}
}
