/*
 * Contract for an animated object: it supplies direction, state, override name, time scale, tint,
 * hit colour, alpha and card, and receives animation and trigger callbacks and sound requests.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IAnimatedObject
{
	#region Public methods

	Direction GetDirection();
	Unit.State GetState();
	string GetAnimationOverride();
	void OnAnimationTrigger(string animation, string trigger, string customData);
	void OnAnimationEnd(string animation);
	void OnAnimationStart(string animation);
	void OnAnimationComplete(string animation);
	float GetTimeScale();
	Color GetTint();
	Color GetHitColor();
	Card GetCard();
	float GetAlpha();
	void PlaySound(string eventName);

	#endregion
}	
/*! @} */
}
