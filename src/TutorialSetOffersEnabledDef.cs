/*
 * Sets the global OfferManager.offersActive switch from enable when the step activates.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetOffersEnabled: TABehaviour<TutorialSetOffersEnabledDef>
  {
  }

  [Serializable]
  public class TutorialSetOffersEnabledDef : TutorialDef
  {
    public bool enable;

    protected override void ActivateInstantly()
    {
      OfferManager.offersActive = enable;
    }
  }
}
