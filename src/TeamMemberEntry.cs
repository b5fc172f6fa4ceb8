/*
 * List row for one team member, filled by Init from a TeamMember with PvP rank, name, localized
 * team rank, level, donations and list position. The position badge is colored from
 * positionColors, and the local player's row gets its own tint. The row's Button is enabled only
 * when the member can be inspected. ShowPlayerInfo opens TeamMemberInfoPopup for that member.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TeamMemberEntry : ScrollListEntry
    {
        public DragonFireText pvpRank;
        public DragonFireText listPosition;
        public Image listPositionImage;
        public Color[] positionColors;
        public DragonFireText playerName;
        public DragonFireText teamRankText;
        public DragonFireText levelText;
        public DragonFireText donationsText;
        public Color localPlayerColor;
        public Color otherPlayerColor;
                
        private TeamMember memberInfo;
        
        public override void Init(object data)
        {
            // Any data that is not a TeamMember leaves the row unchanged.
            if (data is TeamMember)
            {
                memberInfo = (TeamMember) data;

                pvpRank.Text = memberInfo.pvpRank.ToString();
                playerName.Text = memberInfo.name;
                teamRankText.Text = LocalizationManager.Instance.GetText(TeamMember.RankToLockKey(memberInfo.rank),false);
                levelText.Text = memberInfo.level.ToString();
                donationsText.Text = memberInfo.donated.ToString();
                
                listPosition.Text = memberInfo.listPosition.ToString();

                if (positionColors.Length > 0)
                {
                    // listPosition is 1-based, and positions past the table reuse its last color.
                    // With 3 colors, position 1 uses colors[0] and position 5 uses colors[2].
                    int index = memberInfo.listPosition - 1;
                    listPositionImage.color = index >= positionColors.Length - 1 ? positionColors[positionColors.Length - 1] : positionColors[index];
                }

                // Only the local player's row is recolored here.
                if (memberInfo.localPlayer)
                {
                    Image image = GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = memberInfo.localPlayer ? localPlayerColor : otherPlayerColor;
                    }
                } 
                SetCanInspectPlayer(memberInfo.canInspectPlayer);
            }
        }
        
        private void SetCanInspectPlayer(bool value)
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                // Disabling the Button component stops it responding to clicks; rows without a
                // Button are left as they are.
                button.enabled = value;
            }
        }

        /// <summary>
        /// Shows the player info for the member that has been 
        /// clicked. This member will always be someone from the same team but
        /// it does not have to be the local player.
        /// </summary>
        public void ShowPlayerInfo()
        {
            MenuState state = MenuManager.instance.GetTopmostState();
            // Prevents opening a second member info popup over one already on top.
            if (state != null && state.sceneName != "TeamMemberInfoPopup")
            {
                state.PushChild("TeamMemberInfoPopup", memberInfo, false);
            }
        }
    }
}
