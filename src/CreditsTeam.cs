/*
 * Fills a team prefab with a title and parents member objects under teamParent; an empty title
 * destroys the title label's object, so the team shows no header.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class CreditsTeam : MonoBehaviour
  {
    public Transform teamParent;
    public DragonFireText teamTitle;

    public void SetTitle( string titleKey )
    {
      if( !string.IsNullOrEmpty( titleKey ) )
      {
        teamTitle.Text = titleKey;
      }
      else
        Destroy( teamTitle.gameObject );
    }

    public void AddMember( GameObject member )
    {
      member.transform.SetParent( teamParent, false );
    }
  }
}
