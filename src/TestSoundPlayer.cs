/*
 * Adds a 'PlaySound' context-menu entry that posts the event named in the @event field.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TestSoundPlayer : SoundPlayer
	{
		public string @event;

		[ContextMenu("PlaySound")]
		public void PlaySoundEvent()
		{
			PlaySoundEvent(@event);
		}
	}
}
