/*
 * Drives the battle HUD: health bars, pause button, match timer, transition gating, music and an
 * opponent-left banner. When the game managers are loaded, Awake subscribes to battle messages and
 * picks pause or timer visibility by game mode, and OnDestroy removes those listeners. Each frame
 * Update writes the remaining match or sudden-death time as m:ss. ReadyToFadeIn holds the menu
 * transition until the battle logic has left its starting phase, posting a waiting text in the PvP
 * modes. Gaining focus starts a coroutine that chooses battle music once the battlefield's logic
 * and level exist.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
    public class BattleMenuState : MenuState
	{
		/// <summary>
		/// Seconds in MultiPlayer or LocalPvp before the waiting-for-opponent text is posted.
		/// </summary>
		private const float WaitingForOpponentTime = 1.5f;

        public Text battleTimer;
		public Text compatibilityWarning;
		public BattleHealthBarUI playerBattleHealthBar;
		public BattleHealthBarUI opponentBattleHealthBar;
		public GameObject pauseButton;
        public ManaBarHandler manaBarHandler;
		private bool inSuddenDeath;
		private HandDeck _handDeck;

		/// <summary>
		/// Fade length in seconds for the opponent-left banner, applied after it has stayed fully
		/// visible for 3 seconds.
		/// </summary>
		private float opponentLeftMessageFade = 3f;
		public DragonFireText opponentLeftMessage;
		public Image opponentLeftBackground;
		/// <summary>
		/// Background's authored alpha, captured in Awake so each showing restores it after an
		/// earlier fade to 0.
		/// </summary>
		private float opponentLeftBackgroundAlpha;

        /// <summary>
        /// Reused for the timer text with initial capacity 7 and maximum capacity 10, which is
        /// enough for text like "2:05".
        /// </summary>
        private StringBuilder builder = new StringBuilder(7, 10);
		private bool setWaitingText = true;
		/// <summary>
		/// -1 means the waiting period has not started; the first PvP ReadyToFadeIn call records
		/// Time.time here.
		/// </summary>
		private float enteredWaiting = -1f;

        /// <summary>
        /// Static so it can be set before this state exists; Awake uses it to show the
        /// compatibility warning.
        /// </summary>
        public static bool ShowVersionWarning = false;

	    /// <summary>
	    /// Finds the HandDeck among the children on first access and caches it; a destroyed deck
	    /// compares equal to null and is looked up again.
	    /// </summary>
	    public HandDeck handDeck
	    {
	        get
            {
                if (_handDeck == null)
                {
                    _handDeck = GetComponentInChildren<HandDeck>();
                }
                    
                return _handDeck;
            }
	    }

		public override void Awake()
		{
			inSuddenDeath = false;
			enteredWaiting = -1f;
			setWaitingText = true;

			HideOpponentLeft();

            // Without loaded managers, base.Awake, the listeners and mode setup are skipped, but
            // the opponent-left banner is still hidden and its alpha recorded.
            if (GameManagers.Loaded)
			{
				base.Awake();
				
				compatibilityWarning.gameObject.SetActive(ShowVersionWarning);
                
				Messenger.AddListener("CutsceneStarted", CutsceneStarted);
				Messenger.AddListener("CutsceneCompleted", CutsceneCompleted);
				Messenger<Unit, bool>.AddListener("SetupBattleHealthBar", SetupBattleHealthBar);
				Messenger<Unit, Unit>.AddListener("BossDeathStarted", HideBossDeathComponents);
                Messenger<Unit, Unit>.AddListener("BossEntranceStarted", HideBossEntranceComponents);
                Messenger.AddListener("SuddenDeathRPC", InSuddenDeath);
                Messenger.AddListener("BossEntranceComplete", ShowBossEntranceComponents);
                Messenger.AddListener("EndBattle", OnBattleEnd);
				Messenger.AddListener("OpponentLeft", ShowOpponentLeft);

				// The pause button appears only outside MultiPlayer and LocalPvp, and the timer
				// only inside them.
				pauseButton.SetActive(LevelLoader.gameSettings.Mode != GameMode.MultiPlayer && LevelLoader.gameSettings.Mode != GameMode.LocalPvp);
				
				battleTimer.enabled = LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp;
            }

			opponentLeftBackgroundAlpha = opponentLeftBackground.color.a;
		}

		/// <summary>
		/// Removes every listener regardless of whether Awake added them.
		/// </summary>
		public override void OnDestroy()
		{
            base.OnDestroy();
            Messenger.RemoveListener("CutsceneStarted", CutsceneStarted);
			Messenger.RemoveListener("CutsceneCompleted", CutsceneCompleted);
			Messenger<Unit, bool>.RemoveListener("SetupBattleHealthBar", SetupBattleHealthBar);
            Messenger<Unit, Unit>.RemoveListener("BossDeathStarted", HideBossDeathComponents);
            Messenger<Unit, Unit>.RemoveListener("BossEntranceStarted", HideBossEntranceComponents);
            Messenger.RemoveListener("SuddenDeathRPC", InSuddenDeath);
            Messenger.RemoveListener("BossEntranceComplete", ShowBossEntranceComponents);
            Messenger.RemoveListener("EndBattle", OnBattleEnd);
			Messenger.RemoveListener("OpponentLeft", ShowOpponentLeft);
        }

		private void SetupBattleHealthBar(Unit unit, bool isFriendly)
		{
			if (isFriendly)
			{
				playerBattleHealthBar.Init(unit);
			}
			else
			{
				opponentBattleHealthBar.Init(unit);
			}
		}
		
		public override bool ReadyToFadeIn()
		{
			// In the PvP modes the waiting text is posted once, 1.5 seconds after the first call.
			// While the logic is Starting, fading in waits until the starting state's inner state
			// reaches HidePreBattle; in any other state it fades in at once.
			if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
			{
				if (enteredWaiting == -1f)
					enteredWaiting = Time.time;

				if (setWaitingText && Time.time - enteredWaiting > WaitingForOpponentTime)
				{
					string text_name = "DF_PVP_WAITING_FOR_OPPONENT";

					string waitingText = LocalizationManager.Instance.GetText(text_name);
					
					// With detailed version info in MultiPlayer, the Photon room name is appended
					// in a smaller font.
					if (AutoBuilderVersion.EnableDetailedVersionInfo && LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
					{
						waitingText += "\n<size=22>" + PhotonNetwork.room.Name + "</size>";
					}

					Messenger<string>.Broadcast("TransitionInfoText", waitingText);
					setWaitingText = false;
				}

                if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState == GameState.State.Starting)
                {
                    var startingState = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.ActiveState as PvPGameStateStarting;
                    return startingState.innerState >= PvPGameStateStarting.InnerState.HidePreBattle;
                }
                return true;
            }

			// Other modes fade in as soon as the logic has left the Starting state.
			var readyToFadeIn = !(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState == GameState.State.Starting);

			Debug.Log(Time.fixedTime + " Ready to fade in? " + readyToFadeIn);

			return readyToFadeIn;
		}

		private void InSuddenDeath()
		{
			inSuddenDeath = true;
		}

		public override void Update()
		{
			base.Update();

		    if (SingletonMonoBehaviour<BattleField>.Instance == null)
		        return;
			
			// Clearing the length keeps the buffer's capacity, so each frame reuses it.
			builder.Length = 0;
			var logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;

		    // Time is truncated to whole seconds. Before the match time the display counts down to
		    // it. Between the match time and the sudden-death limit inclusive, it counts down to
		    // the limit only once SuddenDeathRPC has arrived, and otherwise shows 0. Example with
		    // a match time of 180 and gameTime 55: 125 seconds, shown as "2:05".
		    int gameTime = (int) logic.gameTime;
	        int battleTime = 0;

		    if (gameTime < (int) PVPConfigs.PVPMatchTime)
		    {
			    battleTime = (int) PVPConfigs.PVPMatchTime - gameTime;
		    }
		    else if (gameTime <= (int) PVPConfigs.PVPMaxMatchTimeWithSuddenDeath)
		    {
			    if (inSuddenDeath)
				    battleTime = (int) PVPConfigs.PVPMaxMatchTimeWithSuddenDeath - gameTime;
		    }

            int minutes = battleTime/60;
		    int seconds = battleTime%60;

		    builder.Append(minutes);
		    builder.Append(":");

		    if (seconds < 10)
				builder.Append(0);
				
			builder.Append(seconds);

		    battleTimer.text = builder.ToString();
		}

		public void Pause()
		{
			// Ignored during menu transitions. Otherwise it pauses only a battle that is not
			// Finished or Defeated and not already paused, and then opens the PausePopup child.
			if (MenuManager.IsDoingTransition())
				return;

            if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState != GameState.State.Finished && 
                SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState != GameState.State.Defeated && 
                !SingletonMonoBehaviour<BattleField>.Instance.handler.IsPaused())
            {
                SingletonMonoBehaviour<BattleField>.Instance.handler.Pause(BattleHandler.PausePriorityLevel.UserControl);

                PushChild("PausePopup");
            }
		}

        public override void OnBackKeyPressed()
        {
            // The back key, application pause and focus changes all pause only while the pause
            // button is active, so the PvP modes, where it is hidden, are never paused this way.
            // The flag passed by Unity is not checked, so both losing and regaining pause or focus
            // call Pause.
            if (pauseButton.GetActive())
            {
                Pause();
            }
        }

        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseButton.GetActive())
            {
                Pause();
            }
        }

        public void OnApplicationFocus (bool pauseStatus)
        {
            if (pauseButton.GetActive())
            {
                Pause();
            }
        }

        void OnBattleEnd()
        {
			pauseButton.gameObject.SetActive(false);          
        }

        /// <summary>
        /// Boss death hides both health bars and the pause button; nothing in this class shows the
        /// bars again except CutsceneCompleted for the player bar.
        /// </summary>
        private void HideBossDeathComponents(Unit hero, Unit boss)
        {
	        playerBattleHealthBar.gameObject.SetActive(false);
	        opponentBattleHealthBar.gameObject.SetActive(false);
            pauseButton.gameObject.SetActive(false);
        }

        private void HideBossEntranceComponents(Unit hero, Unit boss)
        {
            pauseButton.gameObject.SetActive(false);
        }

        private void ShowBossEntranceComponents()
        {
            pauseButton.gameObject.SetActive(true);            
        }

		/// <summary>
		/// Cutscenes hide only the player's bar; CutsceneCompleted turns it and the pause button
		/// back on, even if they were hidden before the cutscene.
		/// </summary>
		private void CutsceneStarted()
		{
			playerBattleHealthBar.gameObject.SetActive(false);
			pauseButton.gameObject.SetActive(false);
		}

		private void CutsceneCompleted()
		{
			playerBattleHealthBar.gameObject.SetActive(true);
			pauseButton.gameObject.SetActive(true);
        }

        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);

            if (focus)
            {
                // Runs on MenuManager's instance, so the wait continues even if this state's
                // object is deactivated.
                MenuManager.instance.StartCoroutine(deferredSetAudioState());
            }
        }

        IEnumerator deferredSetAudioState()
        {
            // Waits until the battlefield, its logic and the logic's level exist before picking
            // the music; the level, which a scrolling battle's music reads, is set when the logic
            // starts.
            while (SingletonMonoBehaviour<BattleField>.Instance == null || SingletonMonoBehaviour<BattleField>.Instance.handler == null ||
                    SingletonMonoBehaviour<BattleField>.Instance.handler.Logic == null || SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.Level == null)
            {
                yield return null;
            }

            // A scroll battle config plays its current music unless the battle is Finished.
            // TestBattleLogic plays Battle_Adv, and any other logic plays Battle_PvP only in the
            // Battle state; otherwise the music is left unchanged.
            if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null)
            {
                if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState != GameState.State.Finished)
                {
				    OnDemandSingletonMonoBehaviour<Music>.Instance.SetState(SingletonMonoBehaviour<ScrollBattleConfig>.Instance.CurrentMusic);
                }
            }
            else if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic is TestBattleLogic)
            {
				OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Battle_Adv");
            }
            else if (SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState == GameState.State.Battle) // Normal battle
            {
				OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Battle_PvP");
            }
        }

		private void ShowOpponentLeft()
		{
			StartCoroutine(OpponentLeft());
		}

		IEnumerator OpponentLeft()
		{
			opponentLeftMessage.SetActive(true);
			opponentLeftBackground.enabled = true;

			var c = opponentLeftMessage.Color;
			var cBg = opponentLeftBackground.color;

			// Restores full text alpha and the background's original alpha so a repeated message
			// starts fully visible.
			opponentLeftMessage.Color = new Color(c.r, c.g, c.b, 1f);
			opponentLeftBackground.color = new Color(cBg.r, cBg.g, cBg.b, opponentLeftBackgroundAlpha);
			
			yield return new WaitForSeconds(3f);

			// Both fade to 0 over opponentLeftMessageFade; only the text tween's completion hides
			// the text and background.
			DOTween.ToAlpha(() => opponentLeftMessage.Color, x => opponentLeftMessage.Color = x, 0f, opponentLeftMessageFade)
				.OnComplete(HideOpponentLeft);
			DOTween.ToAlpha(() => opponentLeftBackground.color, x => opponentLeftBackground.color = x, 0f, opponentLeftMessageFade);
		}

		private void HideOpponentLeft()
		{
			opponentLeftMessage.SetActive(false);
			opponentLeftBackground.enabled = false;
		}
	}
}
