/*
 * Shows a team member's avatar, or a loading indicator while the member's details are fetched.
 * LoadAvatar either builds the avatar at once from cached data or asks Teams to fetch the member's
 * details. The OnMemberDetailsLoaded and OnMemberDetailsFailed broadcasts then finish or abandon
 * the load, but only for the member last passed to LoadAvatar. The avatar is built by filling a
 * new MetaPlayer from the member's customization data and handing it to the hero container.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class MemberAvatar : MonoBehaviour
	{
        public GameObject loadingObject;
        public AsyncPVPHero characterContainer;
        
        private TeamMember teamMember;

		void Awake()
		{
			// Starts with both the loading indicator and the character hidden.
			Reset();
		}

        void Start()
        {
            Messenger<TeamMember>.AddListener("OnMemberDetailsLoaded", AvatarLoaded);
            Messenger<TeamMember>.AddListener("OnMemberDetailsFailed", AvatarLoadFailed);
        }

        void OnDestroy()
        {
            Messenger<TeamMember>.RemoveListener("OnMemberDetailsLoaded", AvatarLoaded);
            Messenger<TeamMember>.RemoveListener("OnMemberDetailsFailed", AvatarLoadFailed);
        }

		public void Reset()
		{
            loadingObject.SetActive(false);
            characterContainer.gameObject.SetActive(false);
		}

        public void LoadAvatar(TeamMember member)
        {
            teamMember = member;
            loadingObject.SetActive(true);
            if (teamMember.IsAvatarLoaded())
            {
                SetupAvatar();
            }
            else
            {
                // The loading indicator stays on until one of the two broadcasts names this
                // member.
                Teams.Instance.members.GetMemberDetails(member);
            }
        }

        void AvatarLoaded(TeamMember member)
        {
            // The broadcasts can carry any member's details, so the profileId match ignores
            // results for other avatars or for a member replaced by a later LoadAvatar call.
            if (teamMember != null && teamMember.profileId == member.profileId)
            {
                SetupAvatar();
            }
        }

        void AvatarLoadFailed(TeamMember member)
        {
            if (teamMember != null && teamMember.profileId == member.profileId)
            {
                loadingObject.SetActive(false);
                characterContainer.gameObject.SetActive(false);
            }
        }

        void SetupAvatar()
        {
            loadingObject.SetActive(false);
            // With no customization entries, the loading indicator is hidden but the character
            // stays hidden too.
            if (teamMember != null && teamMember.IsAvatarLoaded() && teamMember.avatar.avatarCustomization.Count > 0)
            {
                var tempMetaPlayer = new MetaPlayer();
                tempMetaPlayer.SetupFromAvatarData(teamMember.avatar.avatarCustomization, 
                                                   teamMember.avatar.avatarPieceColorCustomization, 
                                                   teamMember.avatar.skinColor, 
                                                   teamMember.avatar.gender,
                                                   teamMember.avatar.activeGear);
			
                characterContainer.metaPlayer = tempMetaPlayer;
                characterContainer.UpdateHero();
                characterContainer.gameObject.SetActive(true);
            }
        }
    }
}
