/*
 * Loads suggested teams into a scroll list the first time the teams view becomes visible, either
 * when it is already visible on enable or when OnTeamViewsVisible arrives, and fills the list from
 * the ids in OnTeamSuggestions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {

    public class TeamSuggestedView : MonoBehaviour 
    {	

		public TeamsView teamsView;
		public int suggestedTeamsLimit;
		public ScrollList suggestedTeamsList;

		#region Initialization
		
		private void Start () 
		{
			Messenger.AddListener("OnTeamViewsVisible", Init);
			Messenger< List<int> >.AddListener("OnTeamSuggestions", PopulateSuggestedTeams);
		}

		private void OnDestroy () {

			Messenger.RemoveListener ("OnTeamViewsVisible", Init);
			Messenger< List<int> >.RemoveListener ("OnTeamSuggestions", PopulateSuggestedTeams);
		}

		private void OnEnable () {

			if (teamsView.visible) {
				Init ();
			}
		}


		private void Init () {
			
			// The Count check means suggestions are requested only while the list is empty, so
			// repeated visibility events don't fetch them again.
			if (gameObject.activeInHierarchy && suggestedTeamsList.Count == 0) {
				
				suggestedTeamsList.Clear ();
				suggestedTeamsList.SetState (ScrollList.ListState.Loading);

				
				// suggestedTeamsLimit is passed on as the number of suggestions to request.
				OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetSuggestions (suggestedTeamsLimit);
			}
		}
		
		private void PopulateSuggestedTeams (List<int> suggestedTeams) {
			
			if (suggestedTeams.Count == 0) {
				
				suggestedTeamsList.SetState (ScrollList.ListState.Error);
				
			} else {
				
				suggestedTeamsList.PopulateListEntries (suggestedTeams.ConvertAll (x => (object)x));
			}
		}
		#endregion
		

    }
}
