/*
 * Popup that, when activated with a TeamInfo, loads it into the team edit view before base
 * activation.
 */
namespace PrivoTro.DragonFire
{
    public class EditTeamPopup : Popup
    {
        public TeamCreateEditView viewObj;
        
        public override void OnActivate(object param)
        {
            if (param is TeamInfo)
            {
                viewObj.InitTeamInfo((TeamInfo)param);
            }
            base.OnActivate(param);
        }
    }
}
