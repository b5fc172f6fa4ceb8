/*
 * Collects a team's name, description, logo, type and minimum member level, then either creates a
 * new team or updates an existing one, depending on isEditingTeam. Start subscribes five Messenger
 * handlers: one for logo selection and one each for success and failure of the create and update
 * requests. OnDestroy removes the same handlers. CreateTeamButton sends the request through the
 * Teams singleton and shows a processing popup. The server's answer comes back later through those
 * handlers, which replace that popup with a success or error message. The field selectedTeamLogo
 * is shared state: SetTeamLogo writes it, and CreateTeamButton reads it when sending.
 */
using PrivoTro.DragonFire;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TeamCreateEditView : MonoBehaviour
    {
        /// <summary>
        /// Selects the mode: it decides which button is visible, lets the request skip the currency
        /// check, routes it to UpdateTeamProperties instead of CreateTeam, and picks the failure
        /// text in ShowError.
        /// </summary>
        public bool isEditingTeam;

        public Image teamLogo;
        public InputField teamName;
        public InputField teamDescription;
        public RangeSelector teamType;
        public RangeSelector levelRequired;
        public DragonFireText setupPrice;
        public GameObject buttonCreate;
        public GameObject buttonEdit;

        /// <summary>
        /// Logo id sent with the request; it matches the sprite in teamLogo only when it is set
        /// through SetTeamLogo.
        /// </summary>
        int selectedTeamLogo = 0;

        void Start()
        {
            // Setup input field buttons
            SetupFieldLimits();

            // Listen to team Logo selection
            Messenger<int>.AddListener("OnTeamLogoSelected", SetTeamLogo);

            // Create team
            Messenger<TeamInfo>.AddListener("OnTeamCreated", TeamCreated);
            // Create and update failures share ShowError, which reads isEditingTeam to choose
            // which failure message to show.
            Messenger<RDVService.Error>.AddListener("OnTeamCreateFailed", ShowError);

            // Edit Team
            Messenger<TeamInfo>.AddListener("OnTeamPropertiesUpdated", TeamUpdated);
            Messenger<RDVService.Error>.AddListener("OnTeamPropertiesUpdateFailed", ShowError);

            // Set default team stuff
            selectedTeamLogo = TeamConfigs.DefaultLogo;
            // Going through SetTeamLogo rather than assigning the field also loads the matching
            // sprite into teamLogo.
            SetTeamLogo(selectedTeamLogo);

            // Set price
            setupPrice.Text = Teams.createTeamPrice.ToString();

            // Exactly one of the two buttons is shown, since they take opposite values of the same
            // flag.
            buttonCreate.SetActive(!isEditingTeam);
            buttonEdit.SetActive(isEditingTeam);

            // Disable name editing if the player already has a team
            if(OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam())
            {
                // Disabling the InputField component stops the name from being changed while the
                // rest of the form stays usable.
                teamName.enabled = false;
            }
        }

        public void OnDestroy()
        {
            // Each removal uses the same event name and method as its AddListener in Start, so a
            // destroyed view gets no further messages.
            Messenger<int>.RemoveListener("OnTeamLogoSelected", SetTeamLogo);
            Messenger<TeamInfo>.RemoveListener("OnTeamCreated", TeamCreated);
            Messenger<RDVService.Error>.RemoveListener("OnTeamCreateFailed", ShowError);
            Messenger<TeamInfo>.RemoveListener("OnTeamPropertiesUpdated", TeamUpdated);
            Messenger<RDVService.Error>.RemoveListener("OnTeamPropertiesUpdateFailed", ShowError);
        }

        /// <summary>
        /// Setup field length limits
        /// </summary>
        void SetupFieldLimits()
        {
            teamName.characterLimit = TeamConfigs.MaxNameLength;
            teamDescription.characterLimit = TeamConfigs.MaxDesciptionLength;
            levelRequired.maxValue = TeamConfigs.MaxMemberLevel;
        }

        /// <summary>
        /// Fills the form from an existing team. The team type enum is cast to int for the
        /// selector, and the logo goes through SetTeamLogo so selectedTeamLogo matches the
        /// displayed sprite.
        /// </summary>
        public void InitTeamInfo(TeamInfo team)
        {
            teamName.text = team.name;
            teamDescription.text = team.description;
            teamType.selectedValue = (int)team.type;
            levelRequired.selectedValue = team.requiredLevel;
            SetTeamLogo(team.logoId);
        }

        void SetTeamLogo(int id)
        {
            selectedTeamLogo = id;
            teamLogo.sprite = TeamInfo.GetTeamLogoSprite(id);
        }

        public void SelectTeamLogoButton()
        {
            // Opens the logo browser as a child of the topmost menu state. Nothing happens if
            // there is no state or if the logo popup is already on top, so repeated taps do not
            // stack popups. The chosen id returns through the OnTeamLogoSelected event.
            MenuState currentState = MenuManager.instance.GetTopmostState();
            if (currentState != null)
            {
                if (currentState.sceneName != "BrowseLogoPopup")
                {
                    currentState.PushChild("BrowseLogoPopup");
                }
            }
        }

        /// <summary>
        /// Clears both text fields and sets logo, type and level back to 0; TeamCreated calls it
        /// after a successful creation.
        /// </summary>
        public void ResetFields()
        {
            teamName.text = string.Empty;
            teamDescription.text = string.Empty;
            SetTeamLogo(0);
            teamType.selectedValue = 0;
            levelRequired.selectedValue = 0;

        }
        /// <summary>
        /// Create team button callback
        /// </summary>
        public void CreateTeamButton()
        {
            // The balance is only compared here; it is not removed until TeamCreated. For example,
            // with a balance of 50 and a price of 100, creation shows the not-enough-coins popup,
            // while editing still goes ahead because isEditingTeam short-circuits the check.
            long itemAmount = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);

            // If not enough money, show a popup
            if (itemAmount >= Teams.createTeamPrice || isEditingTeam)
            {
                if(isEditingTeam)
                {
                    // Selector values are cast to int first, and the type value is then cast to
                    // TeamType, so selector positions must line up with the enum's values.
                    OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.UpdateTeamProperties(teamName.text, teamDescription.text, selectedTeamLogo, (TeamInfo.TeamType)(int)teamType.selectedValue, (int)levelRequired.selectedValue);
                }
                else
                {
                    OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.CreateTeam(teamName.text, teamDescription.text, selectedTeamLogo, (TeamInfo.TeamType)(int)teamType.selectedValue, (int)levelRequired.selectedValue);
                }
            
                // The loading popup has no close button. It stays up until TeamCreated,
                // TeamUpdated or ShowError replaces it through SwitchUserConfirmationPopup.
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();

                confirmation.Title = LocalizationManager.Instance.GetText("DF_COMMON_PROCESSING");
                confirmation.DisableCloseButton = true;
                confirmation.ShowLoadingAnimation = true;

                confirmation.SoundOpen = "Play_TEAMS_POPUP";

                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
            else
            {
                // With too little currency, only an informational popup is shown and no request is
                // sent.
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();

                confirmation.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
                confirmation.Message = LocalizationManager.Instance.GetText("DF_TEAMS_NOT_ENAUGHT_COINS");
                confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");

                confirmation.SoundOpen = "Play_TEAMS_POPUP";
                confirmation.SoundButton2 = "Play_TEAMS_POPUP_OK";

                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
        }

        /// <summary>
        /// Runs when OnTeamCreated arrives. It deducts createTeamPrice from the local inventory
        /// only after the success message, not when the request is made.
        /// </summary>
        void TeamCreated(TeamInfo team)
        {
            // Remove money
            ClientMetaGame.MetaPlayer.inventory.Remove(ItemId.SoftCurrency, Teams.createTeamPrice);

            // Show success
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();

            confirmation.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
            confirmation.Message = LocalizationManager.Instance.GetText("DF_TEAMS_CREATED_SUCCESSFULLY");
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
            // With the close button disabled, OK is the only way out, so TeamCreatedConfirmed
            // always runs before this popup goes away.
            confirmation.ButtonTwoClickAction = TeamCreatedConfirmed;
            confirmation.DisableCloseButton = true;

            confirmation.SoundOpen = "Play_TEAMS_POPUP";
            confirmation.SoundButton2 = "Play_TEAMS_POPUP_OK";

            // Switching rather than showing replaces the processing popup opened by
            // CreateTeamButton instead of adding another.
            UIUtils.SwitchUserConfirmationPopup(confirmation);

            // Reset fields
            ResetFields();
        }

        /// <summary>
        /// Other listeners refresh team state on this broadcast, and it only fires after the player
        /// acknowledges success.
        /// </summary>
        void TeamCreatedConfirmed()
        {
            // Send team update event so teams can in turn update
            Messenger.Broadcast("OnTeamStatusUpdated");
        }

        /// <summary>
        /// Update success deducts no currency. It replaces the processing popup, then broadcasts
        /// OnTeamInfoEdited so other views can refresh.
        /// </summary>
        void TeamUpdated(TeamInfo team)
        {
            // Show success
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();

            confirmation.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
            confirmation.Message = LocalizationManager.Instance.GetText("DF_TEAMS_EDIT_SUCCESSFULLY");
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");

            confirmation.SoundOpen = "Play_TEAMS_POPUP";
            confirmation.SoundButton2 = "Play_TEAMS_POPUP_OK";

            UIUtils.SwitchUserConfirmationPopup(confirmation);
            Messenger.Broadcast("OnTeamInfoEdited");
        }

        void ShowError(RDVService.Error error)
        {
            // The message depends only on the current mode.
            string logSpecificText = isEditingTeam ? "DF_TEAMS_UPDATE_FAILED" : "DF_TEAMS_CREATION_FAILED";

            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();

            confirmation.Title = LocalizationManager.Instance.GetText("DF_COMMON_ATTENTION");
            confirmation.Message = LocalizationManager.Instance.GetText(logSpecificText);
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");

            confirmation.SoundOpen = "Play_TEAMS_POPUP";
            confirmation.SoundButton2 = "Play_TEAMS_POPUP_OK";

            UIUtils.SwitchUserConfirmationPopup(confirmation);
        }
    }
}
