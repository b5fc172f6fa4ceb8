/*
 * Tech-tree effect that switches on one of a card's powers, chosen by the unique id in the JSON
 * "id" field. It shows no original or added value and uses a fixed title key. Its description key
 * can be overridden through "CustomDescription".
 */
using FullSerializer;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;

namespace PrivoTro.DragonFire.TechTreeSystem
{
  public class TechSlotEnablePower : TechSlotEffect
  {
    private string id = null;
    private string descriptionkey = null;

    public TechSlotEnablePower(TechSlotConfig config, fsData data, CardConfig cardConfig)
      : base (config, data, cardConfig)
    {
      var asDictionary = data.AsDictionary;
      this.id = JSONUtils.ParseString("id", asDictionary, null);
      this.descriptionkey = JSONUtils.ParseString("CustomDescription", asDictionary, "DF_TECHTREE_STICKER_POWERUNLOCK_DESC");
    }

    public override Color color
    {
      get
      {
        return BlueColor;
      }
    }
    
    public override string TitleKey
    {
      get
      {
        return "DF_TECHTREE_STICKER_POWERUNLOCK";
      }
    }

    public override string DescriptionKey
    {
      get
      {
        return descriptionkey;
      }
    }

    public override string addedValue
    {
      get
      {
        return null;
      }
    }

    public override string originalValue
    {
      get
      {
        return null;
      }
    }

    public override string effectName
    {
      get
      {
        return "PowerUnlock";
      }
    }
    
    public override void ApplyTo(Card card)
    {
      // The power is matched on uniqueId only, so the first power carrying that id is the one
      // changed.
      var power = card.powers.Find(power1 => power1.uniqueId == id);
      if (power == null)
      {
        Debug.LogWarning("Trying to enable power " + id + " that does not exist");
        return;
      }

      // The power is enabled only if its trigger carries an EnabledByTechTree parameter set to
      // true. A missing power logs a warning, and a missing or false parameter leaves the power as
      // it was.
      if (!power.trigger.HasParameter("EnabledByTechTree"))
      {
        return;
      }

      if (!power.trigger.GetParameter<bool>("EnabledByTechTree"))
      {
        return;
      }

      power.enabled = true;
    }
  }
}
