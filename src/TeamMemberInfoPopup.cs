/*
 * Shows one team member's profile, rank and statistics in a popup, and lets the local player
 * promote, demote or kick that member depending on how the two ranks compare. OnActivate stores
 * the member and the local player's own entry, fills the fields and sets which action buttons are
 * visible. Each action first shows a yes/no confirmation, then sends the request to the Teams
 * singleton and swaps the confirmation for a processing popup. Messenger events report success or
 * failure and replace that popup with the result. Refreshed team details and loaded member details
 * update the view while it is open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
	public class TeamMemberInfoPopup : Popup {

		public DragonFireText playerName;
		public DragonFireText playerLevel;
		public DragonFireText playerPvpRank;
		public DragonFireText teamName;
		public DragonFireText teamRank;
		public Image teamLogo;
		public MemberAvatar playerAvatar;
		public ScrollList playerStatsList;

		public GameObject promoteButtonObj;
		public GameObject demoteButtonObj;
		public GameObject kickButtonObj;
		public GameObject teamInfoButton;

		/// <summary>
		/// The member being shown; every rank check and every request uses it, so it must be set by
		/// OnActivate before any button or event handler runs.
		/// </summary>
		private TeamMember memberInfo;
		/// <summary>
		/// The local player's own team entry, fetched again on each activation so the button checks
		/// use the current rank.
		/// </summary>
		private TeamMember localMemberInfo;

		#region Initialization

		/// <summary>
		/// Registers the Messenger handlers; each one is removed in OnDestroy with the same event
		/// name and method, and the two lists must stay paired.
		/// </summary>
		void Start () {

			Messenger.AddListener ("OnTeamMemberRankUpdated", PlayerRankUpdated);
			Messenger.AddListener ("OnTeamMemberRankUpdateFailed", ErrorOccured);

			Messenger<TeamMember>.AddListener ("OnMemberDetailsLoaded", SetupPlayerStatistics);
			
			Messenger<string>.AddListener ("OnTeamMemberRemoved", PlayerKicked);
			Messenger.AddListener ("OnTeamMemberRemoveFailed", ErrorOccured);

			Messenger<TeamInfo>.AddListener ("OnTeamDetailsLoaded", DetailsRefreshed);
		}
		
		
		public override void OnDestroy () {
			
			Messenger.RemoveListener ("OnTeamMemberRankUpdated", PlayerRankUpdated);
			Messenger.RemoveListener ("OnTeamMemberRankUpdateFailed", ErrorOccured);
			
			Messenger<TeamMember>.RemoveListener ("OnMemberDetailsLoaded", SetupPlayerStatistics);
			
			Messenger<string>.RemoveListener ("OnTeamMemberRemoved", PlayerKicked);
			Messenger.RemoveListener ("OnTeamMemberRemoveFailed", ErrorOccured);
			
			Messenger<TeamInfo>.RemoveListener ("OnTeamDetailsLoaded", DetailsRefreshed);

			base.OnDestroy ();
		}

		
		/// <summary>
		/// A param that is not a TeamMember leaves the previous member and view unchanged and only
		/// refreshes the local member entry.
		/// </summary>
		public override void OnActivate (object param) {

			localMemberInfo = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetLocalTeamMember ();

			if (param is TeamMember) {

				memberInfo = param as TeamMember;
				SetMemberData ();
				SetupPlayerStatistics (memberInfo);
			}
		}

		/// <summary>
		/// Looks the shown member up by profileId in the refreshed team so that rank changes made
		/// by the requests below appear in the labels and buttons.
		/// </summary>
		public void DetailsRefreshed (TeamInfo team) {

			// Replaces memberInfo with the refreshed copy, which is null when the member is no
			// longer in the team; memberInfo and the view are then left as they were.
			TeamMember refreshed = team.GetMember(memberInfo.profileId);
			if (refreshed != null) {
				memberInfo = refreshed;
				SetMemberData ();
			}
		}


		/// <summary>
		/// Fills the labels and avatar from memberInfo and then recomputes the buttons, because a
		/// new rank changes what the local player may do.
		/// </summary>
		private void SetMemberData () {
			
			playerName.Text = memberInfo.name;
			playerLevel.Text = memberInfo.level.ToString ();
			playerPvpRank.Text =  memberInfo.pvpRank.ToString ();
			teamRank.Text = LocalizationManager.Instance.GetText (TeamMember.RankToLockKey (memberInfo.rank));
			playerAvatar.LoadAvatar (memberInfo);
			
			ToggleButtons ();
		}
		
		
		/// <summary>
		/// Ranks are compared through their integer values, so the rank enum must be ordered from
		/// lowest to highest; none of the action buttons is ever shown on the local player's own
		/// profile.
		/// </summary>
		private void ToggleButtons () {

			bool isLocalProfile = localMemberInfo.profileId == memberInfo.profileId;

			// A normal promotion needs the local player to be at least an officer and to stay
			// strictly above the promoted rank: two steps above the member passes, while one step
			// above fails.
			bool canPromote = (localMemberInfo.rank >= TeamMember.Rank.Officer) 
				 				&& ((int)localMemberInfo.rank > ((int)memberInfo.rank + 1));

			// A leader may still promote a member who is one step below leader, which is the case
			// the check above rejects.
			bool canPromoteToLeader = (localMemberInfo.rank == TeamMember.Rank.Leader) 
										&& ((int)memberInfo.rank) + 1 == (int)TeamMember.Rank.Leader;

			promoteButtonObj.SetActive (!isLocalProfile && (canPromote || canPromoteToLeader));

			// Demoting needs a higher local rank and a member above the lowest rank, so a plain
			// member can't be demoted further.
			bool canDemote = (int)localMemberInfo.rank > (int)memberInfo.rank && (int)memberInfo.rank > (int)TeamMember.Rank.Member;

			demoteButtonObj.SetActive (!isLocalProfile && canDemote);

			// Kicking only needs a strictly higher local rank.
			bool canKick = (int)localMemberInfo.rank > (int)memberInfo.rank;	

			kickButtonObj.SetActive (!isLocalProfile && canKick);


			bool hasTeamInfo = (memberInfo != null && memberInfo.canOpenTeamInfo);

			// The team info button is hidden while a TeamInfoPopup is already in the menu stack,
			// so the same popup is not opened twice.
			teamInfoButton.SetActive (MenuManager.instance.IsStateInMenuStack ("TeamInfoPopup") ? false : hasTeamInfo);
		}

		public void OpenTeamInfoButton () {

			MenuState topmostState = MenuManager.instance.GetTopmostState ();

			if (topmostState != null && topmostState.sceneName != "TeamInfoPopup") {
			}
		}

		#endregion

		#region UI Functionality

		public void PromoteButton () {

			string promoteText = LocalizationManager.Instance.GetText ("DF_TEAMS_PROMOTE_MEMBER");

			// memberInfo.rank+1 is the next enum value, the rank that ConfirmPromote requests; the
			// demote path below uses rank-1 the same way.
			string toRank = LocalizationManager.Instance.GetText(TeamMember.RankToLockKey((memberInfo.rank+1)));

			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = string.Format (promoteText, memberInfo.name, toRank),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_YES"),
				ButtonTwoClickAction = ConfirmPromote,
				DisablePopButtonOne = true,
				ButtonOneName = LocalizationManager.Instance.GetText ("DF_COMMON_NO"),
				DisableCloseButton = true,
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK",
				SoundButton1 = "Play_TEAMS_POPUP_OK"
			};

			UIUtils.ShowUserConfirmationPopup(userConfirmation);
		}


		public void DemoteButton () {

			string demoteText = LocalizationManager.Instance.GetText ("DF_TEAMS_DEMOTE_MEMBER");

			string toRank = LocalizationManager.Instance.GetText(TeamMember.RankToLockKey((memberInfo.rank-1)));

			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = string.Format (demoteText, memberInfo.name, toRank),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_YES"),
				ButtonTwoClickAction = ConfirmDemote,
				DisablePopButtonOne = true,
				ButtonOneName = LocalizationManager.Instance.GetText ("DF_COMMON_NO"),
				DisableCloseButton = true,
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK",
				SoundButton1 = "Play_TEAMS_POPUP_OK"
			};
			
			UIUtils.ShowUserConfirmationPopup(userConfirmation);
		}

		public void KickButton () {

			string kickText = LocalizationManager.Instance.GetText ("DF_TEAMS_KICK_MEMBER");

			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = string.Format (kickText, memberInfo.name),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_YES"),
				ButtonTwoClickAction = ConfirmKick,
				DisablePopButtonOne = true,
				ButtonOneName = LocalizationManager.Instance.GetText ("DF_COMMON_NO"),
				DisableCloseButton = true,
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK",
				SoundButton1 = "Play_TEAMS_POPUP_OK"
			};

			UIUtils.ShowUserConfirmationPopup(userConfirmation);
		}


		/// <summary>
		/// Runs only from the confirmation's Yes button; the result comes back later through
		/// OnTeamMemberRankUpdated or OnTeamMemberRankUpdateFailed.
		/// </summary>
		private void ConfirmPromote () {

			OnDemandSingletonMonoBehaviour<Teams>.Instance.members.UpdateMemberRank(memberInfo, memberInfo.rank+1);
			
			SwitchToProsessing ();
		}


		private void ConfirmDemote () {

			OnDemandSingletonMonoBehaviour<Teams>.Instance.members.UpdateMemberRank(memberInfo, memberInfo.rank-1);
			
			SwitchToProsessing ();
		}

		
		private void ConfirmKick () {
			
			OnDemandSingletonMonoBehaviour<Teams>.Instance.members.RemoveMember(memberInfo);

			SwitchToProsessing ();
		}

		/// <summary>
		/// Replaces the open confirmation with a loading popup that can't be closed, so no second
		/// request can be started while the first one is pending.
		/// </summary>
		private void SwitchToProsessing () {

			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_PROCESSING"),
				DisableCloseButton = true,
				ShowLoadingAnimation = true
			};
			
			UIUtils.SwitchUserConfirmationPopup(userConfirmation);

		}

		/// <summary>
		/// Handles a successful rank change by asking Teams to update the local player's team and
		/// then switching in a message whose OK button has no extra action.
		/// </summary>
		private void PlayerRankUpdated () {

			OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.UpdateLocalPlayerTeam ();

			string updatedText = LocalizationManager.Instance.GetText ("DF_TEAMS_RANK_UPDATED");

			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = string.Format(updatedText, memberInfo.name),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_OK"),
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK"
			};
			
			UIUtils.SwitchUserConfirmationPopup(userConfirmation);
		}

		/// <summary>
		/// The success message's OK button calls Pop, so this popup closes as well, since the
		/// removed member can no longer be managed from it.
		/// </summary>
		private void PlayerKicked (string profileId) {

			OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.UpdateLocalPlayerTeam ();
			
			string updatedText = LocalizationManager.Instance.GetText ("DF_TEAMS_KICKED_SUCCESFULLY");
			
			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = string.Format(updatedText, memberInfo.name),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_OK"),
				ButtonTwoClickAction = Pop,
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK"
			};
			
			UIUtils.SwitchUserConfirmationPopup(userConfirmation);
		}


		/// <summary>
		/// Both the rank update failure and the removal failure end here and show the same generic
		/// error text.
		/// </summary>
		private void ErrorOccured () {
			
			UserConfirmationPopup.Confirmation userConfirmation = new UserConfirmationPopup.Confirmation () {
				Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION"),
				Message = LocalizationManager.Instance.GetText("DF_COMMON_ERROR"),
				ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_OK"),
				SoundOpen = "Play_TEAMS_POPUP",
				SoundButton2 = "Play_TEAMS_POPUP_OK"
			};
			
			UIUtils.SwitchUserConfirmationPopup(userConfirmation);
		}



		/// <summary>
		/// Runs from OnActivate and again when OnMemberDetailsLoaded delivers a member; with no
		/// avatar data the list keeps its previous entries.
		/// </summary>
		private void SetupPlayerStatistics (TeamMember member) {

			if(member.avatar == null){
				return;
			}

			PhoneUIStatistics statistics = member.avatar.statistics;

			// The list is cleared before the entries are added, so repeated loads don't add
			// duplicate rows.
			playerStatsList.Clear ();
			
			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_LOCKERS_OPENED"), statistics.lockersOpened.ToString ())));
			// The statistics arrays are read at fixed indices, so wins needs at least three
			// entries and cardPacksOpened at least five, or these lines throw.
			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_WIN_SP"), statistics.wins [0].ToString ())));
			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_WIN_PVP_PERFECT"), statistics.wins [2].ToString ())));

			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_PACKS_OPEN_FREE"), statistics.cardPacksOpened [0].ToString ())));
			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_PACKS_OPEN_PVP"), statistics.cardPacksOpened [1].ToString ())));
			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_PACKS_OPEN_SHOP_PACK"), statistics.cardPacksOpened [2].ToString ())));

			playerStatsList.AddListEntry ((object)(new Pair<string, string>(LocalizationManager.Instance.GetText ("DF_STATISTICS_PACKS_OPEN_TOTAL"), statistics.cardPacksOpened [4].ToString ())));

		}

		#endregion
	}
}
