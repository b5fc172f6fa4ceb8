/*
 * Drives one level node on the map: its number text, its locked or unlocked texture and tint, and
 * its animator flags. Init stores the ids and fills the shared animator hashes. Activate binds the
 * episode node, writes the level number, recomputes the state and may show a review popup. The
 * state comes from the player's saved level data and the episode handler's revealed node. An
 * unlock-all preference and an external replay lock are applied on top of it. Map mode messages
 * change the animator's culling mode, but only for slots in episode 1.
 */
using UnityEngine;
using TMPro;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    // Represents a visible node on the map. Handles UI material and buttons
    public class LevelSlot : MonoBehaviour
    {
        public enum LevelState
        {
            Locked, Passed, Unlocked
        }

        public int nodeIndex { get; private set; }
        public int episodeIndex { get; private set; }
        public string levelId { get; private set; }
        public EpisodeNode node { get; private set; }
        public bool isCurrentLevel
        {
            get
            {
				// A slot is current only when it is the active episode's revealed node and has
				// never been completed. One completion makes it Passed in UpdateLevelState.
				return SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetActiveEpisodeRevealedNode() == node &&
                levelData.amountLevelCompleted == 0;
            }
        }

        private struct LevelSlotLevelData
        {
            public int amountLevelCompleted;
            public int starLevel;
        }

        /// <summary>
        /// Rebuilt from the player's metadata on every read, so levelId must already be set by Init
        /// or Activate. Levels with no saved data give zero completions and zero stars, which
        /// UpdateLevelState treats as Locked unless the slot is current.
        /// </summary>
        private LevelSlot.LevelSlotLevelData levelData
        {
            get
            {
                LevelSlot.LevelSlotLevelData data;
                data.amountLevelCompleted = 0;
                data.starLevel = 0;

                int levelIntId = LevelConfigs.GetLevel(levelId).IntId;
                if (ClientMetaGame.MetaPlayer.levelData.ContainsKey(levelIntId))
                {
                    LevelMetaData levelMetadata = ClientMetaGame.MetaPlayer.GetLevelData(levelIntId);
                    data.amountLevelCompleted = levelMetadata.amountLevelCompleted;
                    data.starLevel = ClientMetaGame.MetaPlayer.GetEpisodeStarLevel(levelIntId);
                }

                return data;
            }
        }

        public int levelNumberInt
        {
            get { return SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetLevelIndex(node); }
        }

        public LevelSlot.LevelState levelState { get; private set; }
        /// <summary>
        /// Holds per-renderer overrides, so slots sharing one material can show different textures
        /// and tints. It is created in Awake, which must run before UpdateVisualState.
        /// </summary>
        private MaterialPropertyBlock materialBlock;

        public TextMeshPro levelNumber;
        public Animator animController;
        public MeshRenderer mesh;

        public Texture2D locked;
        public Texture2D unlocked;

        /// <summary>
        /// These hashes are static and shared by all slots. Zero means not yet computed, so the
        /// first Init fills them and later calls reuse them.
        /// </summary>
        static int hashClicked;
        static int hashHidden;
		static int hashLocked;
		static int hashStart;
		
                /// <summary>
                /// Set through SetLockedExternal. It forces the state to Locked after the visuals
                /// have already been applied.
                /// </summary>
                bool lockedForReplay = false;

        void Awake()
        {
            materialBlock = new MaterialPropertyBlock();
        }

        /// <summary>
        /// Call once.
        /// </summary>
        public void Init(string levelId, int episodeIndex, int nodeIndex)
        {
            this.nodeIndex = nodeIndex;
            this.levelId = levelId;
            this.episodeIndex = episodeIndex;

            hashClicked = hashClicked != 0 ? hashClicked : Animator.StringToHash("Clicked");
            hashHidden = hashHidden != 0 ? hashHidden : Animator.StringToHash("Hidden");
			hashLocked = hashLocked != 0 ? hashLocked : Animator.StringToHash("Locked");
			hashStart = hashStart != 0 ? hashStart : Animator.StringToHash("Start");
		}

        /// <summary>
        /// Call each time preparing a map.
        /// </summary>
        public void Activate(string levelId, int episodeIndex, int nodeIndex, EpisodeNode episodeNode)
        {
            this.nodeIndex = nodeIndex;
            this.levelId = levelId;
            this.episodeIndex = episodeIndex;
            this.node = episodeNode;
            // Relies on node being assigned just above, because levelNumberInt looks the index up
            // from node.
            levelNumber.text = levelNumberInt.ToString();

            UpdateLevelState();
            // Must run after the text is set, because PopReviewPopup parses the number back out of
            // levelNumber.text.
            PopReviewPopup();
        }

        public void OnLevelPressed()
        {
            // Locked slots get no press animation, and an inactive animator is skipped.
            if (levelState != LevelState.Locked && animController.isActiveAndEnabled)
            {
                animController.SetBool(hashClicked, true);
            }
        }

        public void OnLevelReleased()
        {
            if (levelState != LevelState.Locked && animController.isActiveAndEnabled)
            {
                animController.SetBool(hashClicked, false);
            }
        }

        /// <summary>
        /// Control visual display of the node.
        /// </summary>
        /// <param name="on"></param>
        public void Show(bool on)
        {
            if (animController.isActiveAndEnabled)
            {
                animController.SetBool(hashHidden, !on);
                animController.SetTrigger(hashStart);
            }
        }

		private void OnEnable()
		{
			// These listeners exist only while the slot is enabled; OnDisable removes them.
			Messenger<MapMode>.AddListener ("MapModeEntered", OnMapMode);
            Messenger<int>.AddListener("OnMapEpisodeRevealEnd", OnMapEpisodeRevealEnd);
		}

		private void OnDisable()
		{
			Messenger<MapMode>.RemoveListener ("MapModeEntered", OnMapMode);
            Messenger<int>.RemoveListener("OnMapEpisodeRevealEnd", OnMapEpisodeRevealEnd);
		}

        private void OnMapEpisodeRevealEnd(int episode)
        {
            // When any episode reveal ends, the slot behaves as if in episode view, whichever
            // episode was revealed.
            OnMapMode(MapMode.EpisodeView);
        }

		private void OnMapMode(MapMode mode)
		{
			// Only slots with episodeIndex 1 change culling; all other slots keep their current
			// animator setting.
			if(episodeIndex != 1)
			{
				return;
			}

			switch(mode) 
			{
			case MapMode.MainMenuView:
				// In main menu view the animator keeps animating even off-screen. Every other mode
				// culls it completely.
				animController.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				break;
			case MapMode.EpisodeView:
				animController.cullingMode = AnimatorCullingMode.CullCompletely;
				break;
			default:
				animController.cullingMode = AnimatorCullingMode.CullCompletely;
				break;
			}
		}
		[ContextMenu("Test")]
        public void UpdateLevelState()
        {
            // Current takes precedence over completed. A revealed node with 0 completions is
            // Unlocked, a node with 2 completions is Passed, and anything else is Locked.
            levelState = isCurrentLevel ? LevelState.Unlocked : (levelData.amountLevelCompleted > 0 ? LevelState.Passed : LevelState.Locked);

            // A positive UNLOCK_ALL_LEVELS preference replaces the computed state with Passed and
            // fires the Start trigger.
            if (PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS", 0) > 0)
            {
                if (animController.isActiveAndEnabled)
                {
                    animController.SetTrigger("Start");
                }
                levelState = LevelState.Passed;
            }
            UpdateVisualState(levelData.starLevel);
            // This is applied after UpdateVisualState. A replay-locked slot therefore keeps its
            // unlocked look but reports Locked, so OnLevelPressed and OnLevelReleased skip the
            // click animation.
            if (lockedForReplay)
                levelState = LevelState.Locked;
        }
		
		private void PopReviewPopup()
		{
			int levelNumberInt;
			bool isInt = int.TryParse(levelNumber.text, out levelNumberInt);
			
			// Only level number 12 asks the review popup manager to show. Text that isn't a number
			// is ignored.
			if(isInt && levelNumberInt == 12)
			{
				OnDemandSingletonMonoBehaviour<ReviewPopupManager>.Instance.ShowReviewPopup(levelNumberInt.ToString());
			}
		}

        /// <summary>
        /// Visuals on top of the level background blocks.
        /// </summary>
        /// <param name="starLevel"></param>
        private void UpdateVisualState(int starLevel)
        {
            // Set the tint for the icon
            materialBlock.SetColor("_Tint", SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetThemeColor(this));

            // Passed and Unlocked share the unlocked texture and a visible number. Locked hides
            // the number.
            switch (levelState)
            {
                case LevelState.Passed:
                case LevelState.Unlocked:
                    {
                        if (animController.isActiveAndEnabled)
                        {
                            animController.SetBool(hashLocked, false);
                        }
                        levelNumber.gameObject.SetActive(true);

                        materialBlock.SetTexture("_MainTex", unlocked);
                        break;
                    }
                case LevelState.Locked:
                    {
                        if (animController.isActiveAndEnabled)
                        {
                            animController.SetBool(hashLocked, true);
                        }
                        levelNumber.gameObject.SetActive(false);
                        materialBlock.SetTexture("_MainTex", locked);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // The block is applied once, after both the tint and the texture are set.
            mesh.SetPropertyBlock(materialBlock);
        }

        public void SetLockedExternal(bool lockedForReplay)
        {
            this.lockedForReplay = lockedForReplay;
            // Before Activate there is no node, so only the flag is stored. The next
            // UpdateLevelState applies it.
            if (node != null)
            {
                UpdateLevelState();
            }
			}
		}
}
