namespace PrivoTro.DragonFire {
  using System.Collections.Generic;

  /// <summary>
  /// The local team's chat, oldest message first. This base reads and writes the chat through the
  /// team service; subclasses may keep it elsewhere.
  /// </summary>
  public class TeamChatManager {
    private List<TeamChatMessage> messages = new List<TeamChatMessage>();

    /// <summary>
    /// The highest message id known so far; -1 while there is none.
    /// </summary>
    protected int lastMessageId = -1;

    public List<TeamChatMessage> GetMessages() {
      return messages;
    }

    public void AddMessage(TeamChatMessage message) {
      messages.Add(message);
    }

    /// <summary>
    /// Never returns null: an unknown id gets an empty message placed in id order, so a later read
    /// fills that same instance.
    /// </summary>
    public TeamChatMessage GetMessage(int id) {
      int index = messages.FindIndex(m => m.id >= id);
      if (index >= 0 && messages[index].id == id) {
        return messages[index];
      }

      TeamChatMessage message = new TeamChatMessage();
      message.id = id;
      if (index < 0) {
        messages.Add(message);
      } else {
        messages.Insert(index, message);
      }

      if (id > lastMessageId) {
        lastMessageId = id;
      }
      return message;
    }

    /// <summary>
    /// Listeners hear of a successful read under the empty event name.
    /// </summary>
    public virtual void UpdateMessages() {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestChatMessages(OnMessagesReceived);
    }

    /// <summary>
    /// The service answers with the whole chat, which replaces the local one.
    /// </summary>
    public virtual bool CreateMessage(string content) {
      if (string.IsNullOrEmpty(content)) {
        return false;
      }

      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestCreateMessage(OnMessagesReceived, content);
      return true;
    }

    private void OnMessagesReceived(RDVService.Error error) {
      if (error == RDVService.Error.NoError) {
        Messenger.Broadcast(string.Empty);
      }
    }
  }
}
