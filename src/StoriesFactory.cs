using System;
using System.Collections.Generic;
using UnityEngine;

using FullSerializer;

namespace PrivoTro.DragonFire {
  /// <summary>
  /// Builds tutorial action trees from story JSON. Group reference state lives on the singleton and
  /// persists across calls.
  /// </summary>
  public class StoriesFactory : Singleton<StoriesFactory> {
    private TutorialActionGroupDef topMostActionGroupHelper;
    private Dictionary<string, TutorialActionGroupDef> actionGroupReferences = new Dictionary<string, TutorialActionGroupDef>();

    public List<TutorialDef> GetActionsFromJson(string json) {
      var serializedData = fsJsonParser.Parse(json);

      return GetActionsFromJson(serializedData);
    }
    public List<TutorialDef> GetActionsFromJson(fsData data) {
      var actionList = new List<TutorialDef>();

      var storyDetails = data.AsDictionary;
      var storyActions = storyDetails["StoryActions"];
      if (storyActions.IsList) {
        var actions = storyActions.AsList;
        foreach (var action in actions) {
          actionList.Add(GetAction(action));
        }
      }
      return actionList;
    }

    private TutorialDef GetAction(fsData data) {
      var actionDict = data.AsDictionary;
      var type = actionDict["Type"].AsString;
      // The JSON "Type" picks a class by naming convention: "Wait" maps to
      // PrivoTro.DragonFire.TutorialWaitDef in the same assembly.
      var className = "PrivoTro.DragonFire." + "Tutorial" + type + "Def";
      var typ = Type.GetType(className);

      if (typ != null && typ.IsSubclassOf(typeof(TutorialDef))) {
        var actionData = actionDict.ContainsKey("Fields") ? actionDict["Fields"] : null;
        var actionDataJson = actionData != null ? fsJsonPrinter.PrettyJson(actionData) : null;
        var actionFields = actionData != null ? actionData.AsDictionary : null;

        TutorialDef action = null;
        if (typ == typeof(TutorialActionGroupDef)) { // Group is done differently since it requires special logic
          var group = new TutorialActionGroupDef();

          // Set before the sub-actions are parsed, so nested actions without a "reference" bind to
          // their own enclosing group; the previous helper is restored once they are parsed.
          var previousGroupHelper = topMostActionGroupHelper;
          topMostActionGroupHelper = group; // Keeps track of inner actionsGroups with default "reference" == null because of this helper

          if(actionFields != null && actionFields.ContainsKey("reference")) {
            var reference = actionFields["reference"];
            actionGroupReferences[reference.AsString] = group;
          }

          GetActionGroupSubActions(group, actionDict);
          topMostActionGroupHelper = previousGroupHelper;
          action = group;
          return action;
        }
        if (typeof(IConstructableFromJsonAuto).IsAssignableFrom(typ)) {
          try {
            var deserialized = JsonUtility.FromJson(actionDataJson, typ);
            action = deserialized as TutorialDef;
          } catch {
            Debug.LogError("Failed in assigning the action from json using JsonUtility.FromJson for type " + typ);
          }
        } else if (typeof(IConstructableFromJsonManual).IsAssignableFrom(typ)) {
          var instance = Activator.CreateInstance(typ);
          (instance as IConstructableFromJsonManual).InitFromJSON(actionDataJson);
          action = instance as TutorialDef;
        } else if (typeof(IConstructableFromJsonActionGroup).IsAssignableFrom(typ)) {
          var instance = Activator.CreateInstance(typ);
          // A reference must name a group parsed earlier, or the dictionary lookup throws.
          var groupHelper = actionFields != null && actionFields.ContainsKey("reference") ? actionGroupReferences[actionFields["reference"].AsString] : topMostActionGroupHelper;
          (instance as IConstructableFromJsonActionGroup).InitFromJSON(actionDataJson, groupHelper);
          action = instance as TutorialDef;
        } else {
          Debug.Log("Unsupported action type. Please implement one of the IConstructableFromJson interfaces");
        }

        /*
         * Add the checkpoint logic here
         */
        if (action != null && actionFields != null && actionFields.ContainsKey("checkpoint")) {
          var checkpoint = actionFields["checkpoint"].AsInt64;
          // Invalid checkpoint ids become -1.
          action.checkpointStepId = AssignFlagFrom(checkpoint);
        }

        return action;
      } else {
        Debug.Log("Not supported. Only TutorialDefs are currently supported: " + typ);
      }

      Debug.LogError("Invalid json data for constructing a story: " + data.ToString());
      return null;
    }

    /// <summary>
    /// Validates the flag and returns an int, or default value if flag not set or invalid.
    /// </summary>
    /// <returns>The flag from.</returns>
    /// <param name="designerToolAssignedUniqueFlag">Designer tool assigned unique flag.</param>
    private int AssignFlagFrom(long designerToolAssignedUniqueFlag) {
      // The long is truncated to int before validation, so values outside the int range wrap.
      if (TutorialStatus.IsValidCheckpoint((int)designerToolAssignedUniqueFlag)) {
        return (int)designerToolAssignedUniqueFlag;
      }

      return -1;
    }

    /// <summary>
    /// Rows run one after another, and the actions within a row run together. Null entries from
    /// failed parses are kept in their row.
    /// </summary>
    private TutorialActionGroupDef GetActionGroupSubActions(TutorialActionGroupDef action, Dictionary<string, fsData> actionDict) {
      // each group row is one permutation of the action group where each action is executed in "parallel". The rows are executed sequentially in the group
      var rows = actionDict["SubActions"].AsList;
      action.subActions = new List<TutorialDef>[rows.Count];

      int g = 0; // Make sure we are writing to correct group, careful when we instantiate actions lazily..
      foreach (var row in rows) {
        var jsonRowActions = row.AsList;

        var subRowActionDefs = new List<TutorialDef>();

        foreach (var actionInRow in jsonRowActions) {
          var def = GetAction(actionInRow);
          subRowActionDefs.Add(def);
        }

        action.subActions[g] = subRowActionDefs;
        g++;
      }
      return action;
    }

  }
}
