/*
 * Tutorial action that makes a hero unit play its card-casting animation toward a target unit.
 * Once the cast trigger time has passed, it shows the summon visual and a sound-carrying portal
 * effect at the target. Only Unit sources are handled and other types log a warning. A source
 * without a Unit and heroHandler does nothing and adds no exit requirement.
 */
using System;
using UnityEngine;
using PrivoTro.DragonFire;
using Spine;

namespace PrivoTro.DragonFire
{
	public class TADisplaySummonBeam : TABehaviour<TutorialDisplaySummonBeamDef>
	{
	}

	[Serializable]
	public class TutorialDisplaySummonBeamDef : TutorialDef
	{
		public OverlayElement from;
		public OverlayElement target;

		private Unit fromUnit;
		private Unit targetUnit;
		private float endTime;
		private Vector3 targetPosition;

		protected override void ActivateInstantly()
		{
			GameObject go = from.GetObject();
			switch (from.type)
			{
				case OverlayElement.Type.Unit:
					Unit displayFrom = go.GetComponent<Unit>();
					if (displayFrom != null)
					{
						fromUnit = displayFrom;
						if (fromUnit.heroHandler != null)
						{
							GameObject targetGo = target.GetObject();
							targetUnit = targetGo.GetComponent<Unit>();
							targetPosition = GetBonePosition(targetUnit);
							fromUnit.SetState(Unit.State.CastCard);
							fromUnit.SetDirection(GetDirectionToCastingPosition(fromUnit, targetPosition));
							// endTime is the current time plus the animation's time until the
							// named trigger in CastCard, so the wait lines up with the cast
							// moment.
							endTime = Time.time + fromUnit.animationHandler.GetTimeForTrigger("CastCard", "Cast_Card_Phone_Front");

							DelegateRequirement requirement = new DelegateRequirement(WaitForTrigger);
							exitRequirements.Add(requirement);
						}
					}
					break;
				default:
					Debug.LogWarning("Not implemented");
					break;
			}
		}

		private bool WaitForTrigger()
		{
			// Polled as the exit requirement. Once the time has passed, it fires the effects and
			// returns true, which ends the wait.
			bool ready = Time.time > endTime;

			if (ready)
			{
				// The bone is read again because the target may have moved since activation; x and
				// z come from the bone and y from the unit itself.
				targetPosition = GetBonePosition(targetUnit);
				targetPosition.y = targetUnit.position.y;
				fromUnit.heroHandler.DoSummonVisual(targetPosition);

				GameObject prefab = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("PortalOncePowerFX");
				DragonFireSound.PostEvent("Sequence_Boss_PortalAppear", prefab);
				PlaySoundWithDelay welcomeFX = prefab.GetOrAddComponent<PlaySoundWithDelay>();
				welcomeFX.Activate();

				// The portal effect sits one unit below the unit's y.
				targetPosition.y -= 1f;
				prefab.transform.position = targetPosition;
			}

			return ready;
		}

		public Direction GetDirectionToCastingPosition(Unit unit, Vector3 pos)
		{
			if (unit == null)
			{
				return Direction.Down;
			}
			Vector3 delta = pos - unit.visualRoot.transform.position;
			return unit.GetDirectionFromDelta(delta);
		}

		private Vector3 GetBonePosition(Unit targetUnit)
		{
			// Prefers a bone named Target and falls back to Body.
			Bone bone = targetUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Target");
			if (bone == null)
			{
				bone = targetUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Body");
			}
			return bone.GetWorldPosition(targetUnit.animationHandler.skeletonAnimation.transform);
		}
	}
}
