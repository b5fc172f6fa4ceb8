using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Shown before a single player level: which level it is and how far the player has come in
	/// it. Play starts the battle; closing goes back to the episode view of the map.
	/// </summary>
	public class PreBattlePopup : Popup
	{
		public class InitData
		{
			public int episode;
			public string levelId;
			/// <summary>
			/// The level's number in its episode, and the furthest one the player has reached.
			/// </summary>
			public int stage;
			public int maxStage;
		}

		public DragonFireText titleText;
		public PreBattleStageLevel stageLevel;

		private InitData data;

		public override void OnActivate(object param)
		{
			data = param as InitData;
			if (data != null)
			{
				titleText.Text = string.Format(LocalizationManager.Instance.GetText("DF_PREBATTLE_TITLE", false), data.episode, data.stage, data.maxStage);
				stageLevel.Init(LevelConfigs.GetLevel(data.levelId));
			}
			base.OnActivate(param);
		}

		public void PlayButton()
		{
			LevelLoader.LoadBattleLevel(data.levelId);
		}

		public override void OnBackKeyPressed()
		{
			Pop();
			SingletonMonoBehaviour<MapManager>.Instance.GoBackFromPreBattlePopup(data.levelId);
		}
	}
}
