/*
 * Builds a credits screen from JSON text assets. Init starts a coroutine that readies the
 * "credits" bundle and then parses the "credits" asset followed by the "credits_legal" asset. For
 * each studio entry it instantiates a studio prefab, then a team prefab per team and a member
 * prefab per member, nesting them under creditsContainer. The isLegalText flag is shared between
 * the coroutine and createMember, and it flips between the two assets so that legal entries use
 * legalTextPrefab.
 */
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class CreditsMember : MonoBehaviour
  {
    private DragonFireText memberText;

    public string nameKey;
    public string designationKey;

    void Awake()
    {
      // The label may sit on this object or on a child, and a component on this object is
      // preferred.
      memberText = GetComponent<DragonFireText>();
      if( memberText == null )
        memberText = GetComponentInChildren<DragonFireText>();

      // This applies the inspector keys; when both are empty, the label keeps the text it already
      // had.
      SetMember( nameKey, designationKey );
    }

    public void SetMember( string _nameKey, string _designationKey )
    {
      if( memberText != null )
      {
        string txt = memberText.Text;
        if( !string.IsNullOrEmpty( _nameKey ) )
          txt = _nameKey;
        if( !string.IsNullOrEmpty( _designationKey ) )
          txt = _designationKey + " - " + _nameKey;

        memberText.Text = txt;
      }
    }
  }

  public class CreditsPopup : MonoBehaviour
  {
    public Transform creditsContainer;
    public GameObject privotroCoreTeam;
    public GameObject valdemexPune;

    public GameObject studioPrefab;
    public GameObject teamPrefab;
    public GameObject memberPrefab;
    public GameObject legalTextPrefab;

    private bool isLegalText = false;

    public void Init()
    {
      StartCoroutine( LoadCredits() );
    }

    private IEnumerator LoadCredits()
    {
      // Waits until the bundle holding "credits" is ready for this scene before any asset is read;
      // the legal asset is read after this same step.
      yield return StartCoroutine( OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets( new[] { "credits" }, gameObject.scene.name ) );
      TextAsset creditsText = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TextAsset>( "credits" ,false );
      if( creditsText != null )
        InitializeCreditsMenu( fsJsonParser.Parse( creditsText.ToString() ) );

      // Set before parsing the legal asset so that every member built from it uses
      // legalTextPrefab.
      isLegalText = true;

      TextAsset legalText = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TextAsset>( "credits_legal" ,false );
      if( legalText != null )
        InitializeCreditsMenu( fsJsonParser.Parse( legalText.ToString() ) );
    }

    private void InitializeCreditsMenu( fsData creditsJson )
    {
      // Expects the shape {"credits": {"studio": [...]}}; a missing key throws
      // KeyNotFoundException from the dictionary indexer and ends the coroutine.
      Dictionary<string, fsData> creditsData = creditsJson.AsDictionary["credits"].AsDictionary;

      List<fsData> studios = creditsData["studio"].AsList;
      foreach( fsData studioJson in studios )
      {
        GameObject studioGO = createStudio( studioJson );
        studioGO.transform.SetParent( creditsContainer, false );
      }
    }

    private GameObject createStudio( fsData studioJson )
    {
      Dictionary<string, fsData> studioObject = studioJson.AsDictionary;
      GameObject studioGO = null;
      studioGO = Instantiate( studioPrefab );

      //get the studio instance
      CreditsStudio studio = studioGO.GetComponent<CreditsStudio>();
      studio.SetTitle( JSONUtils.ParseString( "name", studioObject, string.Empty ) );
     
      List<fsData> teams = studioObject["teams"].AsList;
      foreach( fsData teamJson in teams )
      {
        GameObject _team = createTeam( teamJson );
        studio.AddTeam( _team );
      }

      return studioGO;
    }

    private GameObject createTeam( fsData teamJson )
    {
      Dictionary<string, fsData> teamObject = teamJson.AsDictionary;

      GameObject teamGo = Instantiate( teamPrefab );

      //get the team instance
      CreditsTeam team = teamGo.GetComponent<CreditsTeam>();
      team.SetTitle( JSONUtils.ParseString( "name", teamObject, string.Empty ) );

      // The member list key is the capitalised "Members", unlike the lowercase keys used
      // elsewhere.
      List<fsData> members = teamObject["Members"].AsList;
      foreach( fsData memberJson in members )
      {
        GameObject _member = createMember( memberJson );
        team.AddMember( _member );
      }

      return teamGo;
    }

    private GameObject createMember( fsData memberJson )
    {
      Dictionary<string, fsData> memberObject = memberJson.AsDictionary;

      GameObject memberGO = null;
      if( isLegalText )
        memberGO = Instantiate( legalTextPrefab );
      else memberGO = Instantiate( memberPrefab );

      CreditsMember member = memberGO.GetComponent<CreditsMember>();
      member.SetMember( JSONUtils.ParseString( "name", memberObject, string.Empty ), JSONUtils.ParseString( "designation", memberObject, string.Empty ) );

      return memberGO;
    }
  }
}
