using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// What a unit prefab's animations hold for one state: its length, whether it loops and the
	/// event triggers with their times.
	/// </summary>
	[Serializable]
	public class AnimationDataItem
	{
		public string name;
		public float duration;
		public bool loop;
		public Trigger[] triggers;
	}
}
