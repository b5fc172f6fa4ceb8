/*
 * Team chat stored in a bucket of the mobile session service. Messages are appended to the bucket
 * named by messageGroup as compact JSON entries and read back starting after the newest known id.
 * Reads and writes both go through IsReady, which runs the mobile manager's Init. Parsed entries
 * fill TeamChatMessage objects obtained from the Teams chat manager.
 */
namespace PrivoTro.DragonFire {
  using FullSerializer;
  using System.Collections.Generic;
  using UnityEngine;

  public class VallaraMobileChatManager : TeamChatManager {
    private string messageGroup = "test_bucket";

    public VallaraMobileChatManager() {}

    public void SetMessageGroup(string group) {
      messageGroup = group;
    }

    public override void UpdateMessages() {
      if (IsReady()) {
        // Max with 0 keeps the start at 1 or above; a lastMessageId of 41 asks for 42 onward.
        int startId = Mathf.Max(lastMessageId, 0) + 1; // Request all messages after the newest we have.
        OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileSessionClient.RequestReadBucket((error, content) => {
          if (error == RDVService.Error.NoError) {
            ParseChatBucket(content);
            Messenger.Broadcast(string.Empty);
          }
        }, messageGroup, startId, -1);
      }
    }

    /// <summary>
    /// Returns true once the write is sent, not once it succeeds, since no callback is passed. The
    /// entry holds type 0, the player's profile id, the current time and the text.
    /// </summary>
    public override bool CreateMessage(string content) {
      if (IsReady()) {
        fsData entry = fsData.CreateDictionary();
        entry.AsDictionary.Add("type", new fsData(0L));
        entry.AsDictionary.Add("profile_id", new fsData(OnlineConfiguration.vallaraProfileId));
        entry.AsDictionary.Add("time", new fsData((long) OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime()));
        entry.AsDictionary.Add("message", new fsData(content));
        string chatBucket = fsJsonPrinter.CompressedJson(entry);
        OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileSessionClient.RequestWriteBucket(null, messageGroup, chatBucket);
        return true;
      }

      return false;
    }

    public bool IsReady() {
      return OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileManager.Init();
    }

    private void ParseChatBucket(string content) {
      if (!string.IsNullOrEmpty (content)) {
        fsData chatBucket = fsJsonParser.Parse (content);
        if (chatBucket != null && chatBucket.IsList) {
          foreach(fsData raw in chatBucket.AsList) {
            Dictionary<string, fsData> entry = raw.AsDictionary;
            // Entries without an id of 0 or more, or without a "data" object, are skipped.
            int id = JSONUtils.ParseInt("id", entry, -1);
            if (id >= 0 && entry.ContainsKey("data")) {
              Dictionary<string, fsData> data = entry["data"].AsDictionary;
              TeamChatMessage message = OnDemandSingletonMonoBehaviour<Teams>.Instance.chat.GetMessage(id);
              // Only messages with no text yet are filled, so an id that arrives twice is not
              // overwritten. The time field is converted from an epoch timestamp to local time.
              if (message.message == null || message.message.Length == 0) {
                message.time = TimeUtil.EpochTimeStampToDateTime((uint) JSONUtils.ParseLong("time", data, 1)).ToLocalTime();
                message.from = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal().GetMember(JSONUtils.ParseString("profile_id", data, string.Empty));
                message.message = JSONUtils.ParseString("message", data, string.Empty);
                message.messageType = (TeamChatMessage.Type) JSONUtils.ParseInt("type", data, 0);
              }
            }
          }
        }
      }
    }
  }
}
