using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	public class LevelLoaderTests
	{
		[Theory]
		[InlineData("Level_1_3", "Level_1_3")]
		[InlineData("MP_LavaPool", "BattleScene")]
		public void ScrollLevelIsItsOwnSceneOtherLevelsPlayInBattleScene(string levelId, string scene)
		{
			Assert.Equal(scene, LevelLoader.GetBattleLevelScene(levelId));
		}

		[Fact]
		public void AssetLoaderSceneIsAddedBesideTheCurrentScene()
		{
			// The engine host's state is static and shared, so it is reset before and after the
			// test.
			EngineHost.Reset();
			EngineHost.RegisterScene("MapScene", () => new GameObject("Map"));
			EngineHost.RegisterScene("LoadAssetsScene", () => new GameObject("Loader"));
			SceneManager.LoadScene("MapScene");
			EngineHost.RunFrame();

			LevelLoader.LoadAssetLoaderInBackground();
			// The additive load completes on the next frame, without replacing the active map.
			EngineHost.RunFrame();

			Assert.True(SceneManager.GetSceneByName("LoadAssetsScene").isLoaded);
			Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
			Assert.NotNull(GameObject.Find("Map"));
			EngineHost.Reset();
		}
	}
}
