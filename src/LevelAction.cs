using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Something a level trigger sets off in a scroll level. OnAction waits the entry's delay and
	/// then runs the action.
	/// </summary>
	public abstract class LevelAction : LevelBehaviour, ILevelAction
	{
		public void OnAction(float delay, ILevelTrigger trigger)
		{
			StartCoroutine(RunAfter(delay, trigger));
		}

		private IEnumerator RunAfter(float delay, ILevelTrigger trigger)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			Run(trigger);
		}

		protected abstract void Run(ILevelTrigger trigger);
	}
}
