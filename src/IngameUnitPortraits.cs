/*
 * Keeps one UnitPortrait for each spawned top-level unit, placed in the left or right container
 * along with the matching card popup container. While it is enabled with portraits on, it listens
 * to the static unit spawn, death and team-switch events. Units that spawn before both portrait
 * containers are set are queued, and Start gives them portraits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class IngameUnitPortraits : MonoBehaviour
  {
    public bool friendlyPortraitsAlwaysLeft;

    public GameObject leftSidePortraitContainer;
    public GameObject rightSidePortraitContainer;
    public GameObject leftSideCardPopupContainer;
    public GameObject rightSideCardPopupContainer;
    public bool portraitsEnabled = true;
    public UnitPortrait portraitTemplate;

    /// <summary>
    /// Becomes true once any portrait is made; from then on Start skips the queue.
    /// </summary>
    private bool portraitsActive = false;
    private List<UnitPortrait> portraits = new List<UnitPortrait>();
    private List<Unit> lateInstantiateUnits = new List<Unit>();

    private void OnEnable()
    {
      if (portraitsEnabled)
      {
        Unit.OnUnitSpawnedCallbacks += AddPortrait;
        Unit.OnUnitDiedCallbacks += RemovePortrait;
        Unit.OnUnitSwitchTeamCallbacks += UpdatePortraitSide;
      }
    }

    /// <summary>
    /// Unsubscribes unconditionally; removing a handler that was never added leaves a C# delegate
    /// unchanged.
    /// </summary>
    private void OnDisable()
    {
      Unit.OnUnitSpawnedCallbacks -= AddPortrait;
      Unit.OnUnitDiedCallbacks -= RemovePortrait;
      Unit.OnUnitSwitchTeamCallbacks -= UpdatePortraitSide;
    }

    private void Start()
    {
      if (portraitsEnabled && !portraitsActive && leftSidePortraitContainer != null && rightSidePortraitContainer != null)
      {
        foreach (Unit u in lateInstantiateUnits)
        {
          AddPortrait(u, null);
        }
      }
    }

    /// <summary>
    /// Starts the timed fade-out and destruction of every portrait of the unit; the portraits list
    /// itself is not changed here.
    /// </summary>
    private void RemovePortrait(Unit unit)
    {
      foreach (UnitPortrait p in portraits)
      {
        if (p.unit == unit)
        {
          p.SetForRemoval();
        }
      }
    }

    private void UpdatePortraitSide(Unit unit)
    {
      foreach (UnitPortrait p in portraits)
      {
        if (p.unit == unit)
        {
          UpdatePortraitSide(p);
        }
      }
    }

    private void UpdatePortraitSide(UnitPortrait portrait)
    {
      bool leftSide = false;
      leftSide = portrait.unit.team == Team.PlayerA; // use owner side as default setting for portrait
      // override friendly portrait positioning to always follow player side
      if (friendlyPortraitsAlwaysLeft)
      {
        leftSide = portrait.unit.isFriendly;
      }

      // The portrait's parent and its popup container follow the same side, so its card opens
      // beside it. Parenting with worldPositionStays false lets the container's layout place it.
      portrait.cardPopupContainer = !leftSide ? rightSideCardPopupContainer : leftSideCardPopupContainer;
      GameObject relatedPanel = !leftSide ? rightSidePortraitContainer : leftSidePortraitContainer;
      portrait.transform.SetParent(relatedPanel.transform, false);
    }

    /// <summary>
    /// Only units with no parent get portraits. If either container is missing, the unit is queued
    /// once for Start instead.
    /// </summary>
    private void AddPortrait(Unit unit, Unit parent)
    {
      if (parent == null && leftSidePortraitContainer != null && rightSidePortraitContainer != null)
      {
        UnitPortrait newPortrait = Instantiate(portraitTemplate);
        newPortrait.unit = unit;
        UpdatePortraitSide(newPortrait);
        portraits.Add(newPortrait);
        portraitsActive = true;
      }
      else if (parent == null && !lateInstantiateUnits.Contains(unit))
      {
        lateInstantiateUnits.Add(unit);
      }
    }
  }
}
