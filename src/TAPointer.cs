/*
 * Hands this definition to the tutorial pointer manager to show the pointing finger, or resets the
 * manager when the finger is disabled.
 */
using System.Linq;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Displays a pointing pointy finger
	/// </summary>
	public class TAPointer : TABehaviour<TutorialPointyFingerDef>
	{

	}

	public enum TutorialGameViewType
	{
		None,
		Map,
		SearchBattle,
		HandSlot,
		Match,
	}

	[System.Serializable]
	public class TutorialPointyFingerDef : TutorialDef
	{
		public bool enableFinger = true;

		public float waitBeforeSequence;
		public float waitBetweenSequences;

		public string[] activeDuringMenuState;

		public PointyFingerElement[] elements;

		override protected void ActivateInstantly()
		{
			if (this.enableFinger)
			{
				SingletonMonoBehaviour<TutorialPointerManager>.Instance.SetTo(this);
			}
			else
			{
				SingletonMonoBehaviour<TutorialPointerManager>.Instance.Reset();
			}
		}

		/// <summary>
		/// An empty menu state list means active in every state; otherwise the topmost menu id must
		/// be in the list.
		/// </summary>
		public bool activeInCurrentMenuState()
		{
			return (activeDuringMenuState.Length == 0) || activeDuringMenuState.Contains(MenuManager.instance.GetTopmostId());
		}
	}
}
