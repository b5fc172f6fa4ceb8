/*
 * Chooses which teams panel to show: a locked or error message, the loading text, the enroll view
 * for players without a team, or the in-team view. Start decides the first state from the Teams
 * singleton, and later init and status events refresh it. Snapping the scroll view onto this view
 * marks it visible, broadcasts OnTeamViewsVisible and sends the hero to the teams target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class TeamsView : MonoBehaviour 
    {
		private const string NotAvailabeTxt = "DF_TEAMS_NOT_AVAILABLE";

		private const string ComingSoonTxt = "DF_COMMON_COMING_SOON";

		private const string LoadingTxt = "DF_COMMON_LOADING";

		private enum CurrentView {Locked, NotInTeam, InTeam, Loading, Error};

		public GameObject infoObj;
		public DragonFireText infoText;

		public GameObject teamEnrollViewObj;
		public GameObject inTeamViewObj;

		public Transform visibleTarget;
		/// <summary>
		/// Set only in ScolledToView; it limits the hero movement broadcasts to times when this
		/// view is on screen, and TeamSuggestedView reads it on enable.
		/// </summary>
		public bool visible;

		public int targetWalkPVPIndex;
		public int targetWalkTeamsIndex;

		#region Initialization
		
		private void Start () 
		{
			Messenger.AddListener("OnTeamsInited", UpdateTeamView);
			Messenger.AddListener("OnTeamsInitFailed", TeamViewInitFailed);
			Messenger.AddListener("OnTeamStatusUpdated", UpdateTeamView);

			Messenger<Transform>.AddListener("OnScrollViewSnap", ScolledToView);

			Teams teams = OnDemandSingletonMonoBehaviour<Teams>.Instance;
			
			bool unlockedTeams = teams.IsTeamsUnlocked();

			if (!unlockedTeams) {
				ToggleViews(CurrentView.Locked);
			
			} else if (teams.IsAvailable ()) {

				// When Init returns false, the view shows the loading text and waits for
				// OnTeamsInited or OnTeamsInitFailed to pick the final state.
				if (!teams.Init ()) {
					ToggleViews(CurrentView.Loading, TeamsView.LoadingTxt);
				} else {
					UpdateTeamView ();
				}

			} else {
				ToggleViews(CurrentView.Error, TeamsView.NotAvailabeTxt);
			}
		}
		
		private void OnDestroy () {
			
			Messenger.RemoveListener ("OnTeamsInited", UpdateTeamView);
			Messenger.RemoveListener ("OnTeamsInitFailed", TeamViewInitFailed);
			Messenger.RemoveListener ("OnTeamStatusUpdated", UpdateTeamView);

			Messenger<Transform>.RemoveListener ("OnScrollViewSnap", ScolledToView);
		}
		
		private void ScolledToView(Transform target) {

			// Any other snap target clears the flag, so scrolling away makes the view invisible
			// again.
			visible = visibleTarget == target;

			if(visible){

				Messenger.Broadcast("OnTeamViewsVisible");

				if(!OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam ()){
					
					Messenger<int>.Broadcast("AsyncHeroWalkToTarget", targetWalkTeamsIndex);
				}
			}
		}

		
		/// <summary>
		/// The info panel is shown for Locked, Loading and Error; its text changes only when a key
		/// is given, so Locked keeps whatever text the panel already held.
		/// </summary>
		private void ToggleViews (CurrentView view, string errorMessageLocKey = "") {

			infoObj.SetActive (view != CurrentView.NotInTeam && view != CurrentView.InTeam);

			if (!string.IsNullOrEmpty (errorMessageLocKey)) {
				infoText.Text = LocalizationManager.Instance.GetText (errorMessageLocKey);
			} 
			
			teamEnrollViewObj.SetActive (view == CurrentView.NotInTeam);
			inTeamViewObj.SetActive (view == CurrentView.InTeam);
		}
		
		private void TeamViewInitFailed() {
			ToggleViews(CurrentView.Error, TeamsView.NotAvailabeTxt);
		}
		
		private void UpdateTeamView() {

			if (OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam()) {

				ToggleViews(CurrentView.InTeam);

				// Players in a team have the hero placed at the PVP target, while players without
				// one have the hero walk to the teams target.
				if(visible){
					Messenger<int>.Broadcast("AsyncHeroSetPosition", targetWalkPVPIndex);
				}

			} else {

				ToggleViews(CurrentView.NotInTeam);

				if(visible){
					Messenger<int>.Broadcast("AsyncHeroWalkToTarget", targetWalkTeamsIndex);
				}
			}
		}
		#endregion
		
		

    }
}
