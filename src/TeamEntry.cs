/*
 * Shows one team in a list row, looked up by an integer team id, with its logo, name, member count
 * out of the limit and trophies. ShowTeamInfo opens a team info popup for it unless one is already
 * on top.
 */
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class TeamEntry : ScrollListEntry
	{
		public Image teamLogo;
		public DragonFireText teamName;
		public DragonFireText teamMembers;
		public DragonFireText trophiesCount;

		private TeamInfo teamInfo;

		public override void Init(object data)
		{
			// Data of any other type leaves the row and teamInfo unset.
			if(data is int)
			{
				teamInfo = Teams.Instance.teams.GetTeam((int)data);
				teamLogo.sprite = TeamInfo.GetTeamLogoSprite(teamInfo.logoId);
				teamName.Text = teamInfo.name;

				// For example, 12 members against a limit of 50 shows "12/50".
				teamMembers.Text = teamInfo.memberCount + "/" + teamInfo.memberLimit;

				trophiesCount.Text = teamInfo.trophies.ToString();
			}
		}

		public void ShowTeamInfo()
		{
			var state = MenuManager.instance.GetTopmostState();
			if(state != null && state.sceneName != "TeamInfoPopup") {
				state.PushChild("TeamInfoPopup", teamInfo, false);
			}
		}
	}
}
