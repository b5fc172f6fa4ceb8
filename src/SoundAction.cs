using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Plays a sound event from this object when triggered; its bank is loaded with the level.
	/// </summary>
	[AddComponentMenu("Levels/Actions/SoundAction")]
	public class SoundAction : LevelAction
	{
		public static List<SoundAction> actions = new List<SoundAction>();

		public SoundNameAndBank sound;

		void Awake()
		{
			actions.Add(this);
		}

		void OnDestroy()
		{
			actions.Remove(this);
		}

		protected override void Run(ILevelTrigger trigger)
		{
			DragonFireSound.PostEvent(sound.soundName, gameObject);
		}

		public static IEnumerable<SoundNameAndBank> allRequiredSounds()
		{
			return actions.Where(action => action != null && !string.IsNullOrEmpty(action.sound.soundBankName)).Select(action => action.sound).ToList();
		}
	}
}
