/*
 * Drives a fill image as a charge bar: reading returns the fill amount, and setting clamps the
 * value to 0..1 first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
  public class ChargedPowerBar : MonoBehaviour
  {
    public Image filler;

    public float powerChargeValue
    {
      get
      {
        return filler.fillAmount;
      }
      set
      {
        UpdatePowerBar(value);
      }
    }

    private void UpdatePowerBar(float value)
    {
      float newFillAmount = Mathf.Clamp01(value);
      filler.fillAmount = newFillAmount;
    }
  }
}
