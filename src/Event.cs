namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The timed events the server runs (Singleton&lt;Event&gt;.Instance): their definitions and the
	/// player's progress in them, as the event service reports them.
	/// </summary>
	public class Event
	{
		public EventList events = new EventList();
	}
}
