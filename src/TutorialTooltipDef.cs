/*
 * Shows or hides a tutorial tooltip through broadcast messages. A tooltip set to close on input
 * holds the step until the player dismisses it, either through "OnTooltipClose" or by clicking the
 * highlight background. Whichever comes first hides the tooltip and removes both handlers.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TATooltip:TABehaviour<TutorialTooltipDef>
  {
  }

  [Serializable]

  public class TutorialTooltipDef: TutorialDef
  {
    public bool display=true;
    public TutorialMessageView.TutorialMessageData tooltip;

    private bool ended;

    protected override void ActivateInstantly()
    {
      if (display)
      {

        Messenger<TooltipManager.TooltipData>.Broadcast("DisplayTooltip", tooltip);

        // Without autoDisableByInput, no exit requirement or handler is added here.
        if (tooltip.autoDisableByInput)
        {
          var requirement = new DelegateRequirement(Ended);
          exitRequirements.Add(requirement);
          Messenger.AddListener("OnTooltipClose", OnDismissTooltipHandler);

          //also listen to tutorial highlight manager's background input
          TutorialOverlayHighlightManager.OnHighlightBackgroundClick += OnDismissTooltipHandler;
        }
      }
      else
      {
        HideTooltip();
      }
    }

    private void OnDismissTooltipHandler()
    {
      HideTooltip();
      Messenger.RemoveListener("OnTooltipClose", OnDismissTooltipHandler);
      TutorialOverlayHighlightManager.OnHighlightBackgroundClick -= OnDismissTooltipHandler;
    }

    private void HideTooltip()
    {
      Messenger<TooltipManager.TooltipData>.Broadcast("HideTooltip", tooltip);
      // The ended flag is what Ended reports to the exit requirement.
      ended = true;
    }

    private bool Ended()
    {
      return ended;
    }
  }
}
