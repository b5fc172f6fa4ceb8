/*
 * Defines tutorial trigger conditions, each of which answers CheckRequirement with true or false
 * from game state or from received messages. Some poll singletons such as MenuManager, BattleField
 * or the meta player on every check. Others subscribe to Messenger in their constructor and latch
 * a flag when the message arrives. DelegateRequirement combines both, re-running its delegate only
 * after one of its watched messages has been seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
  public abstract class TriggerRequirement {
    public abstract bool CheckRequirement();
  }

  public class DelegateRequirement : TriggerRequirement {
    public delegate bool TriggerCondition();
    public TriggerCondition condition;

    /// <summary>
    /// Starts true so that the delegate is evaluated on the first check, whatever messages have
    /// arrived.
    /// </summary>
    private bool dirty = true;
    public List<TutorialMessageRequirement> dirtyRequirement = new List<TutorialMessageRequirement>();

    public DelegateRequirement(TriggerCondition condition, string[] checkOnMessages = null) {
      this.condition = condition;
      if (checkOnMessages != null) {
        foreach (string m in checkOnMessages) {
          // autoDeregister is false so these listeners stay subscribed and can mark the
          // requirement dirty again after each Reset.
          dirtyRequirement.Add(new TutorialMessageRequirement(m, false));
        }
      }
    }
    /// <summary>
    /// Runs the delegate only on the first call or after a watched message arrived. The message
    /// flags are reset before evaluating, so a false result waits for the next message. With no
    /// watched messages, the delegate runs on every call.
    /// </summary>
    public override bool CheckRequirement() {
      if (dirty || CheckDirtyRequirements()) {
        dirty = false;
        ResetDirtyRequirements();
        if (condition()) {
          return true;
        }
      }
      return false;
    }

    private bool CheckDirtyRequirements() {
      if (dirtyRequirement.Count == 0) {
        return true;
      } else {
        for (int i = 0; i < dirtyRequirement.Count; ++i) {
          if (dirtyRequirement[i].CheckRequirement()) {
            return true; // only need one of them
          }
        }
      }
      return false;
    }
    private void ResetDirtyRequirements() {
      for (int i = 0; i < dirtyRequirement.Count; ++i) {
        dirtyRequirement[i].Reset();
      }
    }
  }
  public class HaveEnteredMenuStateRequirement : TriggerRequirement {
    private string state;
    private string levelId;
    public HaveEnteredMenuStateRequirement(string scene, string levelId) {
      state = scene;
      this.levelId = levelId;
    }
    public override bool CheckRequirement() {
      bool ret = false;
      if (MenuManager.instance != null && MenuManager.instance.menuStack.Find(x => x.id == state) != null) {
        // An empty levelId accepts any level; otherwise either the current level name or the game
        // settings' level must match.
        if (levelId.Length > 0) {
          ret = LevelLoader.LevelName == this.levelId || LevelLoader.gameSettings.Level == this.levelId;
        } else {
          ret = true;
        }
      }

      return ret;
    }
  }
  public class HaveEnteredGameState : TriggerRequirement {
    private GameState.State gameState;
    public HaveEnteredGameState(GameState.State gameState) {
      this.gameState = gameState;
    }

    public override bool CheckRequirement() {
      return BattleField.Instance != null && BattleField.Instance.handler.Logic.ActiveState.CurrentState == gameState;
    }
  }

  public class HaveLeftMenuStateRequirement : TriggerRequirement {
    private string state;
    public HaveLeftMenuStateRequirement(string scene) {
      state = scene;
    }
    public override bool CheckRequirement() {
      bool ret = false;
      if (MenuManager.instance != null) {
        // True once no entry on the menu stack has the given id; false while MenuManager does not
        // exist.
        ret = MenuManager.instance.menuStack.Find(x => x.id == state) == null;
      }
      return ret;
    }
  }
  public class HavePassedLevelRequirement : TriggerRequirement {
    private string levelId;

    public HavePassedLevelRequirement(string levelId) {
      this.levelId = levelId;
    }

    public override bool CheckRequirement() {
      LevelConfig config = LevelConfigs.GetLevel(levelId);
      if (config == null)
        return false;

      LevelMetaData metaData = ClientMetaGame.MetaPlayer.GetLevelData(config.IntId);
      if (metaData == null)
        return false;

      // A level counts as passed once it has been completed at least once; unknown level ids or
      // missing meta data give false.
      return metaData.amountLevelCompleted > 0;
    }
  }
  public class UnlockedBuildingRequirement : TriggerRequirement {
    private string buildingId;

    public UnlockedBuildingRequirement(string buildingId) {
      this.buildingId = buildingId;
    }

    public override bool CheckRequirement() {

      BuildingData data = ClientMetaGame.MetaPlayer.buildings.Find(b => b.config.nameKey == buildingId);
      if (data == null) {
        return false;
      } else {
        return data.unlocked;
      }
    }
  }
  public class StageLoadedRequirement : TriggerRequirement {
    /// <summary>
    /// Set by any EnteredMenuState message, whatever stage name it carries.
    /// </summary>
    private bool entered;

    public StageLoadedRequirement() {
      Messenger<string>.AddListener("EnteredMenuState", OnMessageReceivedHandler);
    }

    void OnMessageReceivedHandler(string stageEntered) {
      entered = true;
    }

    public override bool CheckRequirement() {
      if (entered) {
        // The listener is removed on the first successful check, and the flag stays set, so later
        // checks keep returning true.
        Messenger<string>.RemoveListener("EnteredMenuState", OnMessageReceivedHandler);
        return true;
      }

      return false;
    }
  }
  public class TutorialMessageRequirement : TriggerRequirement {
    private bool messageReceived;
    public string eventName = string.Empty;
    private bool autoDeregister = true;

    public TutorialMessageRequirement(string eventName, bool autoDeregister = true) {
      this.eventName = eventName;
      this.autoDeregister = autoDeregister;
      // Listens to every message name sent through Messenger and filters by eventName in the
      // handler.
      Messenger.OnMessageSentMetaCallbacks += OnMetaMessageReceivedHandler;
    }
    ~TutorialMessageRequirement() {
      Messenger.OnMessageSentMetaCallbacks -= OnMetaMessageReceivedHandler;
    }

    void OnMetaMessageReceivedHandler(string eventName) {
      if (eventName == this.eventName) {
        messageReceived = true;
        // With autoDeregister on, the handler unsubscribes after the first match and the flag then
        // stays set. With it off, the handler keeps listening, so a flag cleared by Reset is set
        // again by the next matching message.
        Deregister();
      }
    }

    public override bool CheckRequirement() {
      if (messageReceived) {
        Deregister();
        return true;
      }

      return false;
    }

    private void Deregister() {
      if (autoDeregister) {
        Messenger.OnMessageSentMetaCallbacks -= OnMetaMessageReceivedHandler;
      }
    }

    public void Reset() {
      messageReceived = false;
    }
  }

  public class HaveCardReadyToPlayRequirement : TriggerRequirement {
    public int cardId;
    public bool opponent;

    public override bool CheckRequirement() {
      var battle = BattleField.Instance;
      if (battle == null)
        return false;

      var battleHandler = battle.handler;
      if (battleHandler == null)
        return false;

      var battleLogic = battleHandler.Logic;
      if (battleLogic == null)
        return false;

      // opponent selects PlayerB's hand and mana instead of PlayerA's.
      var player = battleLogic.GetPlayerForTeam(opponent ? Team.PlayerB : Team.PlayerA);
      if (player == null)
        return false;

      var card = player.Hand.GetCard(cardId);
      if (card == null)
        return false;

      // True only when the card is in that hand and the player has enough mana for its cost.
      return player.Mana.HasMana(card.config.ManaCost);
    }
  }
}
