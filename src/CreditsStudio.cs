/*
 * Fills a studio prefab by setting its title label and parenting team objects under teamsParent
 * without keeping world positions.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class CreditsStudio : MonoBehaviour
  {
    public Transform teamsParent;
    public DragonFireText studioTitle;

    public void SetTitle( string titleKey )
    {
      studioTitle.Text = titleKey;
    }

    public void AddTeam( GameObject team )
    {
      team.transform.SetParent( teamsParent, false );
    }
  }
}
