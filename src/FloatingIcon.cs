/*
 * Icon for a power effect on a unit. The "DoNothing" bool holds its Animator idle until
 * AnimateAway releases it. UpdateData works out how long the icon should stay from the effect's
 * elapsed-time end triggers.
 */
using UnityEngine;
namespace PrivoTro.DragonFire
{
	public class FloatingIcon : MonoBehaviour
	{
		[HideInInspector]
		public Unit unit;
		public PowerSystem.Effect activeEffect;
		[SerializeField]
		private Animator animator;
		protected float stayTime;

		private void Awake()
		{
			animator.SetBool("DoNothing", true);
		}

		public virtual void Init(Unit unit)
		{
			this.unit = unit;
		}

		public virtual void AnimateAway()
		{
			animator.SetBool("DoNothing", false);
		}

		public virtual void Animate()
		{
		}

		public virtual void UpdateData(PowerSystem.Effect effect)
		{
			activeEffect = effect;
			stayTime = 0;
			// stayTime becomes the largest ElapsedTime value, each evaluated after the effect's
			// constants are filled in. Example: triggers of 2 and 5 give 5. With no triggers, or
			// all values at zero or below, it becomes infinite.
			PowerSystem.EndTrigger[] endTriggersOfType = activeEffect.GetEndTriggersOfType(PowerSystem.EndTriggerType.ElapsedTimeSinceActivation);
			bool updatedStayTime = false;
			for (int i = 0; i < endTriggersOfType.Length; i++)
			{
				Expression parameter = endTriggersOfType[i].GetParameter<Expression>("ElapsedTime");
				effect.UpdateConstants(parameter);
				float time = parameter.EvaluateFloat();
				if (time > stayTime)
				{
					stayTime = time;
					updatedStayTime = true;
				}
			}
			if (!updatedStayTime)
			{
				stayTime = float.PositiveInfinity;
			}
		}

		public virtual void Done()
		{
			gameObject.SetActive(false);
			// Destroys the parent object, so the icon expects to sit under its own holder.
			Destroy(transform.parent.gameObject);
		}
	}
}
