/*
 * Tab bar that switches between three panels: suggested teams, team search and team creation.
 * ToggleViews activates exactly one panel and gives its tab button the selected colour and
 * preferred width, giving the other two the unselected values. Each button handler calls
 * ToggleViews only when its panel is not already active. Start opens the suggested tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{ 
    public class TeamEnrollView : MonoBehaviour
    {
        /// <summary>
        /// One value per panel and tab-button pair; ToggleViews compares against each value to
        /// decide which panel to activate.
        /// </summary>
        enum CurrentView
        {
            SuggestedTeams,
            SeachTeams,
            CreateTeam
        }

        [Header("Settings")]
        public Color tabSelectedColor;
        /// <summary>
        /// Applied to the tab's LayoutElement.preferredWidth, so the selected tab can be laid out
        /// wider or narrower than the others.
        /// </summary>
        public int tabSelectedSize;
        public Color tabUnSelectedColor;
        public int tabUnSelectedSize;

        [Header("Tab Objects")]
        public GameObject suggestedButton;
        public GameObject searchButton;
        public GameObject createButton;

        [Header("View Objects")]
        public GameObject suggestedTeamsView;
        public GameObject searchTeamsView;
        public GameObject createTeamView;

        void Start() {
            ToggleViews(CurrentView.SuggestedTeams);
        }

        /// <summary>
        /// Empty: this view registers no listeners, so there is nothing to release.
        /// </summary>
        void OnDestroy() {

        }

        void ToggleViews(CurrentView view) {
            suggestedTeamsView.SetActive(view == CurrentView.SuggestedTeams); 
            // Each tab button must carry both an Image and a LayoutElement, because GetComponent
            // is dereferenced directly.
            suggestedButton.GetComponent<Image>().color = (view == CurrentView.SuggestedTeams) ? tabSelectedColor : tabUnSelectedColor;
            suggestedButton.GetComponent<LayoutElement>().preferredWidth = (view == CurrentView.SuggestedTeams) ? tabSelectedSize : tabUnSelectedSize;

            searchTeamsView.SetActive(view == CurrentView.SeachTeams);
            searchButton.GetComponent<Image>().color = (view == CurrentView.SeachTeams) ? tabSelectedColor : tabUnSelectedColor;
            searchButton.GetComponent<LayoutElement>().preferredWidth = (view == CurrentView.SeachTeams) ? tabSelectedSize : tabUnSelectedSize;

            createTeamView.SetActive(view == CurrentView.CreateTeam);
            createButton.GetComponent<Image>().color = (view == CurrentView.CreateTeam) ? tabSelectedColor : tabUnSelectedColor;
            createButton.GetComponent<LayoutElement>().preferredWidth = (view == CurrentView.CreateTeam) ? tabSelectedSize : tabUnSelectedSize;
        }
        
        /// <summary>
        /// A button for showing the search view
        /// </summary>
        public void ButtonSearchTeamsView() {
            // activeInHierarchy is also false when a parent is inactive, so in that case the
            // toggle still runs.
            if(!searchTeamsView.activeInHierarchy) {
                ToggleViews(CurrentView.SeachTeams);
            }
        }

        /// <summary>
        /// A button for showing the suggested view
        /// </summary>
        public void ButtonSuggestedTeamsView() {
            if (!suggestedTeamsView.activeInHierarchy) {
                ToggleViews(CurrentView.SuggestedTeams);
            }
        }

        /// <summary>
        /// A button for showing the create view
        /// </summary>
        public void ButtonCreateTeamView() {
            if (!createTeamView.activeInHierarchy) {
                ToggleViews(CurrentView.CreateTeam);
            }
        }
    }
}
