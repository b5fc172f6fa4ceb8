/*
 * Internal tween contract: apply a float percentage, report duration and time-scale use, and check
 * whether the target is valid.
 */
namespace TMPro
{
	internal interface ITweenValue
	{
		void TweenValue(float floatPercentage);

		bool ignoreTimeScale { get; }

		float duration { get; }

		bool ValidTarget();
	}
}
