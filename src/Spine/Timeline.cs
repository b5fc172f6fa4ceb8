/*
 * Declares Apply, which takes a skeleton, the previous and current time, an event list and an
 * alpha weight.
 */
namespace Spine
{
	public interface Timeline
	{
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Spine.Event> events, float alpha);
	}
}
