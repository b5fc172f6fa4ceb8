/*
 * Drives the team search panel: it checks the typed name, sends either a plain search or an
 * advanced search with size and trophy limits to the Teams singleton, and fills a scroll list from
 * the team ids that come back through OnTeamSearchCompleted. A failure or an empty result puts the
 * list into its error state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {

    public class TeamSearchView : MonoBehaviour 
    {	
		public GameObject advancedSearchObj;
		
		public InputField searchTeamName;
		public RangeSelector minTeamSizeLimit;
		public RangeSelector maxTeamSizeLimit;
		public RangeSelector minTrophiesLimit;
		public ToggleOnOff teamsIcanJoin;

		
		/// <summary>
		/// Taken from this same GameObject in Start, so a ScrollList component must sit next to
		/// this one.
		/// </summary>
		ScrollList searchTeamsList;
		
		#region Initialization
		
		private void Start () 
		{
			SetupSearchLimits ();

			Messenger< List<int> >.AddListener("OnTeamSearchCompleted", PopulateSearchResults);
			Messenger.AddListener("OnTeamSearchFailed", SeachTeamFailed);
			
			searchTeamsList = GetComponent<ScrollList>();

			advancedSearchObj.SetActive (false);
		}

		public void OnDestroy () {

			Messenger< List<int> >.RemoveListener ("OnTeamSearchCompleted", PopulateSearchResults);
			Messenger.RemoveListener ("OnTeamSearchFailed", SeachTeamFailed);
		}
		
		/// <summary>
		/// Clamps the name field and the range selectors to the TeamConfigs limits; both team size
		/// selectors run from the minimum to the maximum team size.
		/// </summary>
		private void SetupSearchLimits () {
			
			searchTeamName.characterLimit = TeamConfigs.MaxNameLength;
			
			maxTeamSizeLimit.selectedValue = TeamConfigs.MaxTeamSize;
			maxTeamSizeLimit.maxValue = TeamConfigs.MaxTeamSize;

			minTeamSizeLimit.minValue = TeamConfigs.MinTeamSize;
			minTeamSizeLimit.selectedValue = TeamConfigs.MinTeamSize;
			minTeamSizeLimit.maxValue = TeamConfigs.MaxTeamSize;
			minTeamSizeLimit.minValue = TeamConfigs.MinTeamSize;

			minTrophiesLimit.maxValue = TeamConfigs.MaxTrophyAmount;

		}
		
		#endregion
		
		#region UI Functionality
		
		public void SearchTeamsButton () {

			searchTeamsList.Clear ();

			// Only names of at least MinNameLength characters are sent; shorter or empty names
			// show a formatted error naming the minimum length instead.
			if (!string.IsNullOrEmpty (searchTeamName.text) && searchTeamName.text.Length >= TeamConfigs.MinNameLength) {
				
				searchTeamsList.SetState (ScrollList.ListState.Loading);
				// The no-results text key is set before the request, because PopulateSearchResults
				// and SeachTeamFailed only change the state and set no text.
				searchTeamsList.SetErrorTextKey ("DF_TEAMS_SEARCH_NO_RESULTS");
				
				// The advanced filters are applied only while their panel is open; otherwise the
				// search sends zero limits and a true join flag.
				if (advancedSearchObj.activeInHierarchy) {
					
					OnDemandSingletonMonoBehaviour<Teams>.Instance.search.SearchTeam (
						searchTeamName.text, (int)minTeamSizeLimit.selectedValue, (int)maxTeamSizeLimit.selectedValue, (int)minTrophiesLimit.selectedValue, teamsIcanJoin.value, 0, 50
					);
					
				} else {
	
					OnDemandSingletonMonoBehaviour<Teams>.Instance.search.SearchTeam (searchTeamName.text, 0, 0, 0, true, 0, 50);
				}
					
			} else {
				searchTeamsList.SetState (ScrollList.ListState.Error);
				string errorMessage = string.Format (LocalizationManager.Instance.GetText ("DF_TEAMS_SEARCH_NAME_TOO_SHORT"),
				                                     TeamConfigs.MinNameLength.ToString());
				searchTeamsList.SetErrorText(errorMessage) ;
			}


			// The advanced panel is closed after every search attempt, whether or not the name was
			// valid.
			advancedSearchObj.SetActive (false);
		}
		
		public void ShowAdvancedButton () {
			
			advancedSearchObj.SetActive(true);
		}
		
		public void CloseAdvancedButton () {
			
			advancedSearchObj.SetActive(false);
		}
		
		
		private void SeachTeamFailed() {
			searchTeamsList.Clear ();
			searchTeamsList.SetState (ScrollList.ListState.Error);
		}
		
		
		
		private void PopulateSearchResults (List<int> searchResultTeams) {
			
			
			if (searchResultTeams.Count == 0) {
				
				searchTeamsList.SetState (ScrollList.ListState.Error);
				
			} else {
				
				// The ids are boxed to object because PopulateListEntries takes a list of objects.
				searchTeamsList.PopulateListEntries (searchResultTeams.ConvertAll (x => (object)x));
			}
		}
		
		#endregion

    }
}
