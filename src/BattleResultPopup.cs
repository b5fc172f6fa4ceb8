/*
 * Shows the outcome of a finished battle and decides where the game goes next. On activation it
 * reads the draw and victory flags from the active battle data, shows the matching result
 * container with its images faded in, picks the buttons and jingle, hides the battle menu canvas
 * and tears down what is left of the battle. In multiplayer, local PvP and async PvP modes, Update
 * calls Proceed once displayTime real seconds have passed. Proceed loads the next scene in those
 * modes and otherwise closes, and every close goes through Close, which broadcasts
 * "BattleResultPopupRetry" with the retry flag before popping.
 */
namespace PrivoTro.DragonFire
{
	using System.Linq;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public class BattleResultPopup : Popup
	{
		public GameObject victoryContainer;
		public GameObject defeatContainer;
		public GameObject drawContainer;

		public float displayTime = 2f;
		private float hideAtTime;

		public GameObject retryButton;
		public GameObject exitButton;
		public GameObject ContinueButton;

		private bool singlePlayer
		{
			get
			{
				return ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.SinglePlayer;
			}
		}

		private bool shouldRetry
		{
			get
			{
				// True in single player after a loss or a draw, because a draw leaves victory
				// false unless the results also mark a victory.
				return this.singlePlayer && !this.victory;
			}
		}

		public TMPro.TextMeshProUGUI[] gainedTrophiesText;
		public AsyncPVPHero[] characterContainer;
		/// <summary>
		/// Read only while OnActivate runs, so it has to be set before the popup is activated.
		/// </summary>
		public int gainedTrophies = 0;

		private bool draw = false;
		private bool victory = false;

		public override void OnActivate(object param)
		{
			base.OnActivate(param);
			this.draw = ClientMetaGame.MetaPlayer.activeBattleData.results.draw;
			this.victory = ClientMetaGame.MetaPlayer.activeBattleData.results.victory;
			this.SetCharacter();
			this.SetGainedTrophies();
			// A draw wins over victory: with draw and victory both true, only the draw container
			// shows and the draw jingle plays.
			this.victoryContainer.SetActive(this.victory && !this.draw);
			this.defeatContainer.SetActive(!this.victory && !this.draw);
			this.drawContainer.SetActive(this.draw);
			Image[] componentsInChildren;
			if (this.victory && !this.draw)
			{
				componentsInChildren = this.victoryContainer.GetComponentsInChildren<Image>();
			}
			else if (!this.victory && !this.draw)
			{
				componentsInChildren = this.defeatContainer.GetComponentsInChildren<Image>();
			}
			else
			{
				componentsInChildren = this.drawContainer.GetComponentsInChildren<Image>();
			}
			foreach (Image image in componentsInChildren)
			{
				// Each image starts as fully transparent white, so the half-second DOFade takes
				// alpha from 0 to 1. Any tint set on the image is replaced by white.
				image.color = new Color(1f, 1f, 1f, 0f);
				image.DOFade(1f, 0.5f);
			}
			this.retryButton.SetActive(this.shouldRetry);
			this.exitButton.SetActive(this.shouldRetry);
			// Unlike retry, this does not check draw, so a single-player result flagged both
			// victory and draw shows Continue.
			this.ContinueButton.SetActive(victory && singlePlayer);
			string name = this.draw ? "Play_PB_DRAW_JINGLE" : (this.victory ? "Play_PB_VICTORY_JINGLE" : "Play_PB_DEFEAT_JINGLE");
			DragonFireSound.PostEvent(name, base.gameObject);
			BattleMenuState loadedMenuState = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
			if (loadedMenuState != null)
			{
				loadedMenuState.canvas.enabled = false;
			}
			// Destroy all remaining objects in battle so their sounds will not interfere with the menu music
			foreach (var pair in BattleField.Instance.handler.Logic.units.ToList())
			{
				// The ToList call makes the loop walk a copy of the unit collection rather than
				// the live one.
				Unit unit = pair.Value;
				if (unit != null)
				{
					unit.GetOrAddComponent<MuteGameObject>();
					unit.InstantKill();
					unit.HideBody(true);
					unit.handler.HandleDestroy();
				}
			}

			foreach(var spawner in SpawnAction.spawners)
			{
				if(spawner != null)
				{
					// Objects that are not in a loaded scene, such as prefab assets, have an empty
					// scene name, so only spawner objects placed in a scene are deactivated.
					if (!string.IsNullOrEmpty(spawner.gameObject.scene.name))
					{
						spawner.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Every text gets the same string. Positive values get a plus sign, so 5 becomes "+5", 0
		/// stays "0" and -3 becomes "-3" through ToString.
		/// </summary>
		private void SetGainedTrophies()
		{
			foreach (TMPro.TextMeshProUGUI gainedText in gainedTrophiesText)
			{
				string globalText = string.Empty;

				if (gainedTrophies > 0)
					globalText += "+";

				globalText += gainedTrophies.ToString();
				gainedText.text = globalText;
			}
		}

		public override void Update()
		{
			base.Update();
			// In online, local and async PVP the popup proceeds by itself displayTime seconds after
			// the first frame. It uses real time, so timeScale does not delay it.
			if (ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp || LevelLoader.gameSettings.Mode == GameMode.AsyncPVP)
			{
				// Zero means no deadline has been set yet. For example, at realtime 100 with
				// displayTime 2, the deadline becomes 102 and Proceed runs on the first frame at
				// or after it.
				if (this.hideAtTime == 0f)
				{
					this.hideAtTime = Time.realtimeSinceStartup + this.displayTime;
				}
				else if (Time.realtimeSinceStartup >= this.hideAtTime)
				{
					this.Proceed();
				}
			}
		}


		private void SetCharacter()
		{
			foreach (AsyncPVPHero hero in characterContainer)
			{
				hero.metaPlayer = BattleField.Instance.handler.Logic.LocalPlayer.MetaPlayer;
			}
		}

		public void Proceed()
		{
			// While a menu transition is in progress the scene loads are skipped and control drops
			// to the close check below.
			if (!MenuManager.IsDoingTransition(false))
			{
				if (ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.MultiPlayer || ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.LocalPvp)
				{
					LevelConfig lvl = LevelConfigs.GetLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId);
					LevelMetaData metaPlayerLevelData = ClientMetaGame.MetaPlayer.GetLevelData(lvl.IntId);
					// The loot scene is loaded only on a victory where the level has loot rewards
					// left. A loss, a draw or a zero count goes to the board game store.
					if (this.victory && metaPlayerLevelData.lootRewardCount > 0)
					{
						OnDemandSingletonMonoBehaviour<LootManager>.Instance.SetLevelFromActiveBattleData();
						LevelLoader.LoadScene("LootScene", true, false, null);
					}
					else
					{
						LevelLoader.LoadScene("BoardGameStoreScene", true, false, null);
					}
					return;
				}
				if (ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.AsyncPVP)
				{
					// The league's status is read again on the way back to the async PvP screen.
					LevelLoader.LoadAsyncPVPConnectScene();
					return;
				}
			}
			// After a single-player loss or draw the popup stays open, and Retry or GoBack closes
			// it.
			if (!this.shouldRetry)
			{
				this.Close(false);
			}
		}

		public void GoBack()
		{
			// The back key closes the popup only in single player and is ignored in every other
			// mode.
			if (singlePlayer)
			{
				this.Close(false);
			}
		}

		public override void OnBackKeyPressed()
		{
			this.GoBack();
		}

		public void Retry()
		{
			this.Close(true);
		}

		private void Close(bool retry = false)
		{
			// Listeners receive the flag before the popup is popped: true comes from Retry, false
			// from every other path.
			Messenger<bool>.Broadcast("BattleResultPopupRetry", retry);
			Pop(null);
		}
	}
}
