/*
 * Shows both players before a PvP battle. On activation it fills one view from the battle logic's
 * local player and one from its opponent. The local rank comes from the PVP singleton, the
 * opponent's from the online battle data's stars and rank, and the intro sound plays. The static
 * animationFinished flag is reset on activation and set by OnAnimationEnd, so other code can check
 * it without a reference to the popup. From Awake to OnDestroy a "TransitionToMenu" message sets
 * the animator's MenuActive bool, and the back key is ignored.
 */
namespace PrivoTro.DragonFire
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class BattleVersusPopup : Popup
	{
		[Serializable]
		public class VersusPlayerView
		{
			public GameObject playerContainer;
			public Text playerNameText;
			public DragonFireText levelText;
			public AsyncPVPHero character;
			public RectTransform characterContainer;
			public RectTransform playerBadge;
			public RectTransform levelBadge;
			public PVPRanksUI pvpRankUI;
		}

		public VersusPlayerView localPlayer;
		public VersusPlayerView opponentPlayer;

		public GameObject versusEffect;
		public RectTransform versusRoot;

		private Animator animator;
		public static bool animationFinished;

		public override void OnActivate(object param)
		{
			base.OnActivate(param);
			// The animator is fetched here and not in Awake, so a menu transition before the first
			// activation finds it null and is skipped.
			animator = GetComponent<Animator>();

			animationFinished = false;

			SetupPlayer(true, localPlayer, BattleField.Instance.handler.Logic.LocalPlayer);
			SetupPlayer(false, opponentPlayer, BattleField.Instance.handler.Logic.OpponentPlayer);

			DragonFireSound.PlaySoundEvent(this, "Play_PvP_Intro");
		}

		public override void Awake()
		{
			base.Awake();
			Messenger.AddListener("TransitionToMenu", OnTransitionedToMenu);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener("TransitionToMenu", OnTransitionedToMenu);
		}

		private void OnTransitionedToMenu()
		{
			if(animator != null)
				animator.SetBool("MenuActive", true);
		}

		public void OnAnimationEnd()
        {
			animationFinished = true;
        }

		private void SetupPlayer(bool local, VersusPlayerView view,  Player player)
		{
			SetCharacter(view.character, player.MetaPlayer);
			SetName(view.playerNameText, player.Name);
			SetPlayerLevel(view.levelText, player.MetaPlayer.Level);
			view.playerContainer.SetActive(true);

			if (!local)
			{
				OnlineBattleData opponentBattleData = OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData;
				// The opponent's rank is built from the separate stars and rank values kept in the
				// online battle data.
				view.pvpRankUI.SetupRank(new PVPPlayer.PVPRank { stars = opponentBattleData.opponentPlayerStars, rank = opponentBattleData.opponentPlayerRank });
			}
			else
			{
				view.pvpRankUI.SetupRank(OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.currentRank);
			}
		}

		private void SetCharacter(AsyncPVPHero heroView, MetaPlayer metaPlayer)
		{
			heroView.metaPlayer = metaPlayer;
		}

		private void SetName(Text text, string name)
		{
			text.text = name;
		}

		private void SetPlayerLevel(DragonFireText text, int level)
		{
			text.Text = level.ToString();
		}

		public override void OnBackKeyPressed()
		{
			// Do nothing.
		}
	}
}
