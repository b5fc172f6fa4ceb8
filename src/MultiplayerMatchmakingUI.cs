/*
 * Matchmaking popup that shows a searching message with cycling dots while a magnifying glass
 * drifts between points of interest. Start reads the point positions from poiRoot's children and
 * picks the first target. FixedUpdate then advances the dots once per whole second and moves the
 * glass toward its latest target. Status broadcasts update the message and MatchFound stops the
 * dots, while pressing back broadcasts "MatchMakingCanceled" instead of popping.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class MultiplayerMatchmakingUI : Popup
    {
        private const int SearchingDotsCount = 3;

        public DragonFireText searchingOpponentText;
        public GameObject cancelSearchButton;

        public Transform poiRoot;

        /// <summary>
        /// Distance within which the glass counts as hovering over its target. It is compared
        /// squared, so 0.5 means a squared distance of at most 0.25.
        /// </summary>
        private float mgHoverMargin = 0.5f;
        [Header("Magnifying Glass")]
        public GameObject magnifyingGlass;
        public Vector3 mgOffset;
        public float mgMaxDistance;
        public float mgHoverTime;
        public int mgHoverHistory;
        public float mgSpeedMultiplyer;

        public DragonFireText matchmakinStr;

        private bool mgHovering;
        private float mgHoverTimeLeft;

        private string searchingText = string.Empty;
        private string searchingDotsText = string.Empty;
        private uint previousTick;

        /// <summary>
        /// Recent targets, newest last. SelectNewPosition skips every point in this list, so the
        /// glass does not return to a point it has just visited.
        /// </summary>
        private List<Vector3> hoverPositions = new List<Vector3>();
        private List<Vector3> poiList = new List<Vector3>();

        private bool animateSerachDots = true;

        public void Start()
        {
            searchingText = LocalizationManager.Instance.GetText("DF_PVP_SEARCHING_OPPONENT");
            searchingOpponentText.Text = searchingText + searchingDotsText;

            // Points of interest are the local positions of poiRoot's direct children, read once
            // at start.
            for (int i = 0; i < poiRoot.childCount; ++i)
                poiList.Add(poiRoot.GetChild(i).localPosition);

            hoverPositions.Add(SelectNewPosition());
            magnifyingGlass.transform.localPosition = hoverPositions[0];
            CenterSeatchingText();

            // The matchmaking status string is visible only when detailed version info is enabled.
            if (matchmakinStr != null)
                matchmakinStr.gameObject.SetActive(AutoBuilderVersion.EnableDetailedVersionInfo);
        }

        void OnEnable()
        {
            Messenger<MultiplayerConnector.MatchMakingState>.AddListener("MatchMakingStatusChanged", OnMatchMakingStatusChanged);
        }

        void OnDisable() 
        {
            Messenger<MultiplayerConnector.MatchMakingState>.RemoveListener("MatchMakingStatusChanged", OnMatchMakingStatusChanged);
        }

        public override void OnBackKeyPressed()
        {
            CancelMatchmaking();
        }

        private void OnMatchMakingStatusChanged(MultiplayerConnector.MatchMakingState state)
        {
            if (matchmakinStr != null)
                matchmakinStr.Text = MultiplayerConnector.matchmakingVersion + "    " + MultiplayerConnector.regionInfo;

            if (!AutoBuilderVersion.IsDistributionBuild)
            {
                // Outside distribution builds, the state's name passed through SplitCamelCase
                // replaces the message. The dots are dropped from the label until the next tick
                // appends them again.
                searchingText = state.ToString().SplitCamelCase();
                searchingOpponentText.Text = searchingText;
                CenterSeatchingText();
            }
            // A found match freezes the dots and shows the found text. searchingText is left
            // unchanged, but with animation off no later tick rewrites the label.
            if (state == MultiplayerConnector.MatchMakingState.MatchFound)
            {
                animateSerachDots = false;
                searchingDotsText = string.Empty;
                searchingOpponentText.Text = LocalizationManager.Instance.GetText("DF_PVP_SEARCHING_OPPONENT_FOUND");
                CenterSeatchingText();
            }
        }
        
        private void CenterSeatchingText()
        {
            // Canvases are rebuilt first so that PreferredWidth reflects the text just set.
            Canvas.ForceUpdateCanvases();
            if (searchingOpponentText != null)
            {
                RectTransform transform = searchingOpponentText.GetComponent<RectTransform>();
                float width = searchingOpponentText.PreferredWidth;
                // The x position is half the rect width minus half the text width. For example, a
                // 400 wide rect with 200 wide text gives x = 100.
                Vector3 position = new Vector3(transform.sizeDelta.x * 0.5f - width * 0.5f, 0.0f);
                searchingOpponentText.gameObject.transform.localPosition = position;
            }
        }

        private void FixedUpdate()
        {
            UpdateSearchingText();
            UpdateMagnifyingGlass();
        }

        private void UpdateSearchingText()
        {
            // Truncating fixedTime to whole seconds makes the text change once per second.
            uint tick = (uint)Time.fixedTime;

            if (tick != previousTick && animateSerachDots)
            {
                previousTick = tick;
                searchingDotsText += ".";

                // The dots run "", ".", "..", "..." and the fourth append exceeds
                // SearchingDotsCount and resets to empty, so one cycle takes four seconds.
                if(searchingDotsText.Length > SearchingDotsCount)
                {
                    searchingDotsText = string.Empty;
                }

                searchingOpponentText.Text = searchingText + searchingDotsText;
            }
        }

        private void UpdateMagnifyingGlass()
        {
            // While hovering, the timer counts down. When it expires, a new target is appended and
            // the history is trimmed to mgHoverHistory plus one entries, so a history of 2 keeps 3
            // entries.
            if (mgHovering)
            {
                mgHoverTimeLeft -= Time.deltaTime;
                if (mgHoverTimeLeft <= 0.0f)
                {
                    hoverPositions.Add(SelectNewPosition());
                    if (hoverPositions.Count > mgHoverHistory + 1)
                        hoverPositions.RemoveAt(0);
                    mgHoverTimeLeft = mgHoverTime;
                }
            }

            if (hoverPositions.Count > 0)
            {
                Vector3 target = hoverPositions[hoverPositions.Count - 1] + mgOffset;
                // Moves a fixed fraction of the remaining gap each step, so the glass slows as it
                // nears the target. A multiplier of 0.1 covers 10% of the gap per call.
                magnifyingGlass.transform.localPosition += (target - magnifyingGlass.transform.localPosition) * mgSpeedMultiplyer;
                // Hovering is recomputed every step, so the countdown runs only while the glass
                // sits within the margin.
                mgHovering = ((magnifyingGlass.transform.localPosition - target).sqrMagnitude <= mgHoverMargin*mgHoverMargin);
            }
        }

        /// <summary>
        /// Selects a new postion fro m the list of posstibilites which
        /// is not too far from the current position.
        /// </summary>
        private Vector3 SelectNewPosition()
        {
            List<Vector3> possiblePositions = new List<Vector3>();
            // The offset is removed so the current position compares against points of interest in
            // their own coordinates.
            Vector3 currentWorldPosition = magnifyingGlass.transform.localPosition - mgOffset;
            foreach (Vector3 pos in poiList)
            {
                // Candidates must lie within mgMaxDistance and must not be in the recent history.
                if ((pos - currentWorldPosition).sqrMagnitude <= mgMaxDistance*mgMaxDistance && !hoverPositions.Contains(pos))
                {
                    possiblePositions.Add(pos);
                }
            }
            if (possiblePositions.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, possiblePositions.Count);
                return possiblePositions[rand];
            }
            else
            {
                // When no point qualifies, the glass heads for the origin plus mgOffset.
                return Vector3.zero;
            }
        }

        public void CancelMatchmaking()
        {
            Messenger.Broadcast("MatchMakingCanceled");
        }
    }
}
