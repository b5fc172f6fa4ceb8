/*
 * Shows one team's details in a popup and lets the local player join, leave or edit that team.
 * OnActivate stores the TeamInfo it is given, and RefreshComponents fills the header texts, the
 * member list and the buttons from it. When no members are loaded yet, details are requested, and
 * the list fills itself later from the "OnTeamDetailsLoaded" message. Join, leave and edit
 * requests go through Teams.Instance, and their results come back as Messenger events that Start
 * subscribes to and OnDestroy unsubscribes from. Outcomes and waits are shown by swapping
 * UserConfirmationPopup contents.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class TeamInfoPopup : Popup
	{
		[Header("Objects")]
		public Image teamLogo;
		public DragonFireText teamNameText;
		public DragonFireText descriptionText;
		public DragonFireText trophiesText;
		public DragonFireText typeText;
		public DragonFireText minLevelText;
		public DragonFireText donationsText;
		public DragonFireText teamMembersCount;
		public ScrollList teamMemberList;
		public GameObject buttonJoin;
		public GameObject buttonEdit;
		public GameObject buttonLeave;

		/// <summary>
		/// Slots for the leading members in sorted order; members beyond the slot count get no
		/// avatar.
		/// </summary>
		public MemberAvatar[] avatars;

		/// <summary>
		/// Set only in OnActivate; every refresh, id check and button action reads it, so it must
		/// be set before any of them run.
		/// </summary>
		private TeamInfo teamInfo;
		/// <summary>
		/// Read again on each activation; when null, no entry is marked as the local player and the
		/// edit and leave actions stay off.
		/// </summary>
		private TeamMember localMember;

		/// <summary>
		/// Reset on every list rebuild, so repeated loads never add to an earlier total.
		/// </summary>
		private int totalDonationsCount;

		public void Start()
		{
			Messenger<string>.AddListener("OnTeamMemberRemoved", TeamMemeberRemoved);
			Messenger<TeamInfo>.AddListener("OnTeamDetailsLoaded", UpdateMemberTeamList);
			Messenger<RDVService.Error>.AddListener("OnTeamDetailsFailed", ErrorUpdatingTeamDetails);
			Messenger.AddListener("OnTeamApplicationSent", TeamApplicationSend);
			Messenger.AddListener("OnTeamApplicationFailed", TeamApplicationFailed);
			Messenger.AddListener("OnTeamInfoEdited", RefreshComponents);
		}

		/// <summary>
		/// Each listener added in Start is removed here with the same name and handler, so messages
		/// stop reaching this popup once it is destroyed.
		/// </summary>
		public override void OnDestroy()
		{
			Messenger<string>.RemoveListener("OnTeamMemberRemoved", TeamMemeberRemoved);
			Messenger<TeamInfo>.RemoveListener("OnTeamDetailsLoaded", UpdateMemberTeamList);
			Messenger<RDVService.Error>.RemoveListener("OnTeamDetailsFailed", ErrorUpdatingTeamDetails);
			Messenger.RemoveListener("OnTeamApplicationSent", TeamApplicationSend);
			Messenger.RemoveListener("OnTeamApplicationFailed", TeamApplicationFailed);
			Messenger.RemoveListener("OnTeamInfoEdited", RefreshComponents);
			base.OnDestroy();
		}

		public override void OnActivate(object param)
		{
			// Fetched before RefreshComponents, because the member marking and the button checks
			// read it.
			localMember = Teams.Instance.teams.GetLocalTeamMember();

			// Any other parameter leaves the fields as they were and redraws nothing.
			if (param is TeamInfo)
			{
				teamInfo = (TeamInfo)param;
				RefreshComponents();
			}
			base.OnActivate(param);
		}

		private void RefreshComponents()
		{
			teamMemberList.SetState(ScrollList.ListState.None);
			// This runs before the member list, so the "-" it writes stays only until
			// UpdateMemberTeamList sets the donation total.
			UpdateTeamInfo();
			UpdateMemberTeamList(teamInfo);
			UpdateTeamButtons();
		}

		private void ErrorUpdatingTeamDetails(RDVService.Error error)
		{
			teamMemberList.SetState(ScrollList.ListState.Error);
		}

		private void UpdateMemberTeamList(TeamInfo info)
		{
			// Details messages arrive for any team, so other teams are ignored; for example,
			// details for team B do not touch a popup that shows team A. The entries below come
			// from the stored teamInfo; info is used only for its id.
			if (teamInfo.teamId != info.teamId)
				return;

			totalDonationsCount = 0;
			teamMemberList.Clear();

			foreach (MemberAvatar ma in avatars)
				ma.Reset();

			// No members yet: the list shows a loading state until the details message calls back
			// in here, or until a failure sets the error state.
			if (teamInfo.GetMembers().Count == 0)
			{
				Teams.Instance.teams.GetTeamDetails(teamInfo);
				teamMemberList.SetState(ScrollList.ListState.Loading);
			}
			else
			{
				List<TeamMember> list = teamInfo.GetMembersSorted();

				// Positions start at 1; for example, the third sorted member gets listPosition 3
				// and avatar slot 2.
				int index = 1;
				foreach (TeamMember member in list)
				{
					totalDonationsCount += member.donated;
					member.listPosition = index;
					member.localPlayer = (localMember != null && member.profileId == localMember.profileId);
					// Players may be inspected only when the local player belongs to the team
					// shown.
					member.canInspectPlayer = IsInThisTeam();
					member.canOpenTeamInfo = false;
					teamMemberList.AddListEntry(member);

					// With 3 avatar slots and 5 members, members 1 to 3 get avatars, and members 4
					// and 5 appear only in the list.
					if (avatars.Length > 0 && index <= avatars.Length)
					{
						avatars[index - 1].LoadAvatar(member);
					}

					index++;
				}

				donationsText.Text = totalDonationsCount.ToString();
			}
		}

		private void UpdateTeamInfo()
		{
			teamLogo.sprite = TeamInfo.GetTeamLogoSprite(teamInfo.logoId);
			teamNameText.Text = teamInfo.name;
			descriptionText.Text = teamInfo.description;
			trophiesText.Text = teamInfo.trophies.ToString();
			typeText.Text = LocalizationManager.Instance.GetText(TeamInfo.GetTeamTypeLocKey(teamInfo.type), false);
			minLevelText.Text = teamInfo.requiredLevel.ToString();
			donationsText.Text = "-";
			// Written as members over limit, for example "12/50".
			teamMembersCount.Text = teamInfo.memberCount + "/" + teamInfo.memberLimit;
		}

		private void UpdateTeamButtons()
		{
			// A player who is already in any team never sees Join; Leave appears only for their
			// own team, and Edit also needs a high enough rank.
			if (Teams.Instance.HasTeam())
			{
				buttonJoin.SetActive(false);
				buttonLeave.SetActive(IsInThisTeam());
				buttonEdit.SetActive(CanEditTeam());
			}
			else
			{
				// This relies on the TeamType enum order: only types up to Moderated get
				// a join button, and any type declared after it hides the button.
				buttonJoin.SetActive(teamInfo.type <= TeamInfo.TeamType.Moderated);
				buttonEdit.SetActive(false);
				buttonLeave.SetActive(false);
			}
		}

		private bool CanEditTeam()
		{
			// Editing requires both membership of this exact team and a rank of Officer or above
			// in the Rank order.
			return IsInThisTeam() && localMember != null && localMember.rank >= TeamMember.Rank.Officer;
		}

		private bool IsInThisTeam()
		{
			TeamInfo info = Teams.Instance.teams.GetTeamLocal();
			return (info != null && info.teamId == teamInfo.teamId);
		}

		/// <summary>
		/// The processing popup stays up until the application result swaps in a new popup through
		/// SwitchUserConfirmationPopup.
		/// </summary>
		public void JoinTeamButton()
		{
			if (!Teams.Instance.HasTeam())
			{
				Teams.Instance.applications.SendApplication(teamInfo.teamId, string.Empty);

				UserConfirmationPopup.Confirmation c = new UserConfirmationPopup.Confirmation();
				c.Title = LocalizationManager.Instance.GetText("DF_COMMON_PROCESSING");
				c.DisableCloseButton = true;
				c.ShowLoadingAnimation = true;
				c.SoundOpen = "Play_TEAMS_POPUP";

				UIUtils.ShowUserConfirmationPopup(c);
			}
		}

		public void TeamApplicationSend()
		{
			// Joining an open team takes effect at once, so the team data is initialised again to
			// get the new local team. The two listeners added here wait for that result.
			if (teamInfo.type == TeamInfo.TeamType.Open)
			{
				Teams.Instance.Init();
				Messenger.AddListener("OnTeamsInited", TeamJoinedSuccefully);
				Messenger.AddListener("OnTeamsInitFailed", TeamApplicationFailed);
			}
			else
			{
				// For any other team type the application stays pending; OK closes this popup.
				UserConfirmationPopup.Confirmation m = new UserConfirmationPopup.Confirmation();
				m.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
				m.Message = LocalizationManager.Instance.GetText("DF_TEAMS_APPLICATION_SEND");
				m.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
				m.ButtonTwoClickAction = Pop;
				m.DisableCloseButton = true;
				m.SoundOpen = "Play_TEAMS_POPUP";
				m.SoundButton2 = "Play_TEAMS_POPUP_OK";

				UIUtils.SwitchUserConfirmationPopup(m);
			}
		}

		public void TeamJoinedSuccefully()
		{
			TeamInfo info = Teams.Instance.teams.GetTeamLocal();

			// If init finished but there is still no local team, the join is treated as failed.
			if (info != null)
			{
				UserConfirmationPopup.Confirmation m = new UserConfirmationPopup.Confirmation();
				m.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
				m.Message = string.Format(LocalizationManager.Instance.GetText("DF_TEAMS_JOINED_TEAM"), info.name);
				m.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
				m.ButtonTwoClickAction = Pop;
				m.DisableCloseButton = true;
				m.SoundOpen = "Play_TEAMS_POPUP";
				m.SoundButton2 = "Play_TEAMS_POPUP_OK";

				UIUtils.SwitchUserConfirmationPopup(m);

				Messenger.RemoveListener("OnTeamsInited", TeamJoinedSuccefully);
				Messenger.RemoveListener("OnTeamsInitFailed", TeamApplicationFailed);
			}
			else
			{
				TeamApplicationFailed();
			}
		}

		/// <summary>
		/// Serves both the application failure message and the init failure; it also removes the
		/// init listeners, so a later init does not show a join result again.
		/// </summary>
		public void TeamApplicationFailed()
		{
			UserConfirmationPopup.Confirmation m = new UserConfirmationPopup.Confirmation();
			m.Title = LocalizationManager.Instance.GetText("DF_COMMON_ERROR");
			m.Message = LocalizationManager.Instance.GetText("DF_TEAMS_APPLICATION_SEND_FAILED");
			m.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
			m.SoundOpen = "Play_TEAMS_POPUP";
			m.SoundButton2 = "Play_TEAMS_POPUP_OK";

			UIUtils.SwitchUserConfirmationPopup(m);

			Messenger.RemoveListener("OnTeamsInited", TeamJoinedSuccefully);
			Messenger.RemoveListener("OnTeamsInitFailed", TeamApplicationFailed);
		}

		/// <summary>
		/// Leaving is offered only for the team the local player is actually in.
		/// </summary>
		public void LeaveTeamButton()
		{
			if (localMember != null && IsInThisTeam())
			{
				UserConfirmationPopup.Confirmation c = new UserConfirmationPopup.Confirmation();
				c.Title = LocalizationManager.Instance.GetText("DF_COMMON_WARNING");
				c.Message = LocalizationManager.Instance.GetText("DF_TEAMS_LEAVE_CONFIRMATION");
				c.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_YES");
				c.ButtonTwoClickAction = ConfirmLeaveTeam;
				c.DisablePopButtonOne = true;
				c.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_NO");
				c.DisableCloseButton = true;
				c.SoundOpen = "Play_TEAMS_POPUP";
				c.SoundButton2 = "Play_TEAMS_POPUP_OK";
				c.SoundButton1 = "Play_TEAMS_POPUP_OK";

				UIUtils.ShowUserConfirmationPopup(c);
			}
		}

		public void ConfirmLeaveTeam()
		{
			// The result arrives as "OnTeamMemberRemoved", and TeamMemeberRemoved then replaces
			// this processing popup.
			Teams.Instance.members.RemoveMember(localMember);

			UserConfirmationPopup.Confirmation c = new UserConfirmationPopup.Confirmation();
			c.Title = LocalizationManager.Instance.GetText("DF_COMMON_PROCESSING");
			c.DisableCloseButton = true;
			c.ShowLoadingAnimation = true;
			c.SoundOpen = "Play_TEAMS_POPUP";
			UIUtils.SwitchUserConfirmationPopup(c);
		}

		public void EditTeamButton()
		{
			if (CanEditTeam())
			{
				// Pushes the edit popup only if it is not already on top, so repeated clicks do
				// not stack copies. A later "OnTeamInfoEdited" message redraws this popup.
				MenuState state = MenuManager.instance.GetTopmostState();
				if (state != null && state.sceneName != "EditTeamPopup")
				{
					state.PushChild("EditTeamPopup", teamInfo);
				}
			}
		}

		private void TeamMemeberRemoved(string profileId)
		{
			if (localMember == null)
				return;

			// The local player's own removal closes the popup after a notice; any other removal
			// just rebuilds the list.
			if (profileId == localMember.profileId)
			{
				UserConfirmationPopup.Confirmation c = new UserConfirmationPopup.Confirmation();
				c.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
				c.Message = LocalizationManager.Instance.GetText("DF_TEAMS_YOU_HAVE_LEFT_THE_TEAM");
				c.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
				c.ButtonTwoClickAction = PopAndStatusUpdated;
				c.DisableCloseButton = true;
				UIUtils.SwitchUserConfirmationPopup(c);
			}
			else
			{
				UpdateMemberTeamList(teamInfo);
			}
		}

		/// <summary>
		/// Closes this popup first, then broadcasts so other listeners can update to the player's
		/// new team status.
		/// </summary>
		private void PopAndStatusUpdated()
		{
			Pop();
			Messenger.Broadcast("OnTeamStatusUpdated");
		}
	}
};
