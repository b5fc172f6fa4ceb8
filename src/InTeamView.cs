/*
 * Shows the local player's team as a name, a ranked member list and a row of avatars. Init
 * captures the local team, sets the list to Loading and asks Teams to refresh it. The result
 * arrives as messages handled by TeamDetailsUpdate or TeamDetailsFailed.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class InTeamView : MonoBehaviour
	{
		public Transform viewInitTarget;
		
		[Header("Objects")]
		public TeamsView teamsView;
		public DragonFireText teamNameText;
		public ScrollList teamMemberList;
		
		public MemberAvatar[] avatars;

		/// <summary>
		/// Team captured by Init; TeamDetailsUpdate reads members from it and matches incoming
		/// details by its teamId.
		/// </summary>
		private TeamInfo localTeam;
		
		private void Start ()
		{
			Messenger.AddListener("OnTeamViewsVisible", Init);
			Messenger.AddListener("OnTeamInfoEdited", Init);
			Messenger<TeamInfo>.AddListener("OnTeamDetailsLoaded", TeamDetailsUpdate);
			Messenger<RDVService.Error>.AddListener ("OnTeamDetailsFailed", TeamDetailsFailed);
		}
		
		/// <summary>
		/// Removes every listener added in Start so messages stop reaching a destroyed view.
		/// </summary>
		private void OnDestroy()
		{
			Messenger.RemoveListener("OnTeamViewsVisible", Init);
			Messenger.RemoveListener("OnTeamInfoEdited", Init);
			Messenger<TeamInfo>.RemoveListener("OnTeamDetailsLoaded", TeamDetailsUpdate);
			Messenger<RDVService.Error>.RemoveListener ("OnTeamDetailsFailed", TeamDetailsFailed);
		}
		   
		/// <summary>
		/// When shown, init if the inTeamView is the one that
		/// is visible. In case the view is disabled and re-enabled.
		/// </summary>
		private void OnEnable()
		{
			if (teamsView.visible)
			{
				Init();
			}
		}
		
		public void Init()
		{
			// Skips work while inactive; OnEnable runs Init again when the view returns.
			if (gameObject.activeInHierarchy)
			{
				localTeam = Teams.Instance.teams.GetTeamLocal();
				teamNameText.Text = localTeam.name;
				teamMemberList.SetState(ScrollList.ListState.Loading);
				Teams.Instance.teams.UpdateLocalPlayerTeam();
			}
		}

		private void TeamDetailsFailed(RDVService.Error error)
		{
			teamMemberList.SetState(ScrollList.ListState.Error);
		}

		private void TeamDetailsUpdate(TeamInfo info)
		{
			// Ignores details for any other team, or when the player has no team.
			if (!Teams.Instance.HasTeam() || localTeam.teamId != info.teamId) return;
			
			teamMemberList.Clear();
			// intead of "foreach each member in list" we iterate our team
			// members by it's sorted list (team rank -> team pvp rank -> level etc)
			TeamMember localPlayer = Teams.Instance.teams.GetLocalTeamMember();
				
			if (localTeam.GetMembers().Count > 0)
			{
				var members = localTeam.GetMembersSorted();
				int listPosition = 0;
				foreach (var member in members)
				{
					member.listPosition = listPosition+1;
					member.localPlayer = localPlayer != null && member.profileId == localPlayer.profileId;
					member.canOpenTeamInfo = false;
					teamMemberList.AddListEntry(member);

					// Only the first avatars.Length members get an avatar; later members appear
					// only in the list.
					if (avatars.Length > 0 && listPosition < avatars.Length)
					{
						avatars[listPosition].LoadAvatar(member);
					}
				
					listPosition++;
				}

				// Clears avatar slots left from a larger earlier team, e.g. 5 avatars and 3
				// members resets avatars 3 and 4.
				if(listPosition > 0 && listPosition < avatars.Length)
				{
					for(int i=listPosition; i<avatars.Length; ++i)
					{
						avatars[i].Reset();
					}
				}
			}
		}
		
		/// <summary>
		/// Shows the team Info page onClick
		/// </summary>
		public void ShowTeamInfoButton()
		{
			MenuState state = MenuManager.instance.GetTopmostState();
			// Prevents stacking a second TeamInfoPopup over one already on top.
			if (state != null && state.sceneName != "TeamInfoPopup")
			{
				state.PushChild("TeamInfoPopup", localTeam, false);
			}
		}
	}
}
