using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire {
  /// <summary>
  /// One story from the catalog. Actions are parsed only for active stories, so an inactive one
  /// keeps an empty list.
  /// </summary>
  public class StoryConfig {
    /// <summary>
    /// Id of the story. This needs to be unique for all possible and impossible cases that need to go through the Tutorial's "TriggeredUniqueCommand" flags
    /// </summary>
    public long id;
    /// <summary>
    /// Default name given for editor workflow purposes
    /// </summary>
    public string name;
    /// <summary>
    /// Active status for editor workflow purposes
    /// </summary>
    public bool active;
    public List<TutorialDef> actions = new List<TutorialDef>();

    public StoryConfig(fsData storyData) {
      var storyProps = storyData.AsDictionary;
      // These three keys are required. A missing key throws from the dictionary indexer and aborts
      // parsing of this file.
      id = storyProps["StoryId"].AsInt64;
      name = storyProps["StoryName"].AsString;
      active = storyProps["StoryActive"].AsBool;
      if (active) {
        actions = Singleton<StoriesFactory>.Instance.GetActionsFromJson(storyData);
      }

    }
  }
  public class StoriesConfigs {
    public static List<StoryConfig> stories {
      get; private set;
    }

    public static void ClearConfigs() {

    }
    /// <summary>
    /// Rebuilds the list from scratch; inactive stories are dropped after construction.
    /// </summary>
    internal static void FromCatalog() {
      stories = new List<StoryConfig>();
      Catalog.Parse("StoriesCatalog", (file, storyData, json) => {
        var story = new StoryConfig(storyData);
        if (story.active) {
          stories.Add(story);
        }
      }
      );
    }
  }
}
