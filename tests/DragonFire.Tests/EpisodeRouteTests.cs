using PrivoTro.DragonFire;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	public class EpisodeRouteTests
	{
		private static RevealLevelNode AddLevel(Transform episode, string levelId)
		{
			GameObject node = new GameObject(levelId);
			node.transform.SetParent(episode);
			// Slot is the node's first child, so GetChild(0) gives it the LevelSlot.
			new GameObject("Slot").transform.SetParent(node.transform);
			node.transform.GetChild(0).gameObject.AddComponent<LevelSlot>();
			RevealLevelNode level = node.AddComponent<RevealLevelNode>();
			level.levelId = levelId;
			return level;
		}

		[Fact]
		public void RouteLevelsAreNumberedPerEpisodeAndOverAllEpisodes()
		{
			EngineHost.Reset();
			// Built inactive, as a loaded scene is, so the handler wakes with its episodes.
			GameObject map = new GameObject("Map");
			map.SetActive(false);
			Transform episode1 = new GameObject("Episode1").transform;
			episode1.SetParent(map.transform);
			Transform episode2 = new GameObject("Episode2").transform;
			episode2.SetParent(map.transform);
			AddLevel(episode1, "L1");
			// The wait node takes a place in the count: L2 is node 2 of episode 1, and L3 has
			// overall index 3 although it is only the third level.
			new GameObject("Wait").AddComponent<WaitNode>().transform.SetParent(episode1);
			AddLevel(episode1, "L2");
			RevealLevelNode l3 = AddLevel(episode2, "L3");
			EpisodeHandler handler = map.AddComponent<EpisodeHandler>();
			map.SetActive(true);

			Assert.Equal("L2", Episodes.Instance.levels[1][2]);
			Assert.Equal("L3", Episodes.Instance.levels[2][1]);
			Assert.Equal(3, handler.GetLevelIndex(l3));
			Assert.Equal(1, handler.GetLevelIndexInEpisode(l3));
			Assert.Equal(0, handler.GetLevelIndex(handler.GetNode(1, 1)));
			Assert.Same(l3, handler.GetNode(2, 0));

			LevelSlot slot = handler.GetLevelSlot(1, 2);
			Assert.Equal("L2", slot.levelId);
			Assert.Equal(1, slot.episodeIndex);
			Assert.Equal(2, slot.nodeIndex);
			// Episode 2 has a single level, so there is no slot 2 there, and only the three levels
			// have slots.
			Assert.Null(handler.GetLevelSlot(2, 2));
			Assert.Equal(3, handler.levelSlots.Count);
			EngineHost.Reset();
		}
	}
}
