/*
 * Builds one TutorialFSM child object per configured story when the ReadyToLoadFirstScene message
 * arrives, and when a sample asset is assigned it also parses that JSON benchmarkCount times to
 * time story parsing and setup.
 */
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire {
  public class StoriesManager : SingletonMonoBehaviour<StoriesManager> {
    protected override bool DestroyOnLoad {
      get {
        return false;
      }
    }

    public TextAsset sampleAsset;
    public int benchmarkCount = 10;

    /// <summary>
    /// Guards the story setup so that repeated ReadyToLoadFirstScene messages do not create
    /// duplicate story objects; the sample benchmark below is outside this guard.
    /// </summary>
    private bool initialized;



    void Start() {
      Messenger.AddListener("ReadyToLoadFirstScene", Init);
    }
    protected override void OnDestroy() {
      Messenger.RemoveListener("ReadyToLoadFirstScene", Init);
      base.OnDestroy();
    }
    void Init() {
      if (!initialized) {
        initialized = true;
        foreach (var story in StoriesConfigs.stories) {
          var go = new GameObject(story.name + "_id" + story.id.ToString());
          var tutorialFSM = go.AddComponent<TutorialFSM>();
          tutorialFSM.Init(story.actions);
          go.transform.SetParent(transform);
          tutorialFSM.RunStandalone();
        }
      }

      // Each pass parses the sample text again through StoriesFactory, so the logged time covers
      // parsing plus object creation for all passes together.
      if (sampleAsset != null) {
        var startTime = Time.realtimeSinceStartup;
        for (int i = 0; i < benchmarkCount; ++i) {
          var go = new GameObject("story" + i);
          var tutorialFSM = go.AddComponent<TutorialFSM>();
          var actions = StoriesFactory.Instance.GetActionsFromJson(sampleAsset.text);
          tutorialFSM.Init(actions);
          go.transform.SetParent(transform);
          tutorialFSM.RunStandalone();
        }


        Debug.Log("Extracted the data for and instantiated " + benchmarkCount + " stories in " + (Time.realtimeSinceStartup - startTime) + " seconds");
      }
    }
  }
}
