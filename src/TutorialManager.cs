using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Runs the main tutorial: once the game is ready to load its first scene, the root FSM is built
	/// from its steps and checked every frame until the tutorial is fully completed or switched
	/// off.
	/// </summary>
	public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
	{
		public TutorialFSM rootFSM;

		/// <summary>
		/// False once the player has completed the whole tutorial or it was switched off.
		/// </summary>
		public bool tutorialEnabled = true;

		private bool _paused;
		private bool initialized;

		/// <summary>
		/// A paused tutorial takes no further steps and lets all input through.
		/// </summary>
		public bool paused
		{
			get { return _paused; }
			set
			{
				_paused = value;
				rootFSM.paused = value;
			}
		}

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		private void Start()
		{
			// Sent once the player's data is loaded; the flag keeps a repeated message from
			// building the steps twice.
			Messenger.AddListener("ReadyToLoadFirstScene", Init);
		}

		protected override void OnDestroy()
		{
			Messenger.RemoveListener("ReadyToLoadFirstScene", Init);
			base.OnDestroy();
		}

		private void Init()
		{
			if (initialized)
				return;

			initialized = true;
			CSManager.Init();
			tutorialEnabled = tutorialEnabled && !ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedTutorial(TutorialStatus.Event.FullyCompleted);
			rootFSM.Init();
		}

		private void Update()
		{
			if (initialized && tutorialEnabled)
			{
				rootFSM.Check();
			}
		}
	}
}
