/*
 * Reads a unit state name and an animation base name from the effect's "Params" config. While the
 * effect is active, it makes the unit's animation handler play that animation in place of the one
 * for the chosen state. The constructor turns the state name into a Unit.State through a lowercase
 * lookup table. Activate builds a list of candidate animation names for each direction, and
 * Deactivate clears the unit's overrides.
 */
using FullSerializer;
using System.Collections.Generic;

namespace PrivoTro.DragonFire.PowerSystem
{
	public class SwapAnimationEffect : Effect
	{
		public Unit.State stateToBeReplaced;
		public string swappedAnimationName;
		/// <summary>
		/// Keys are lowercase; GetState lowercases its input before the lookup, so config values
		/// may use any casing.
		/// </summary>
		private Dictionary<string, Unit.State> stateMapping = new Dictionary<string, Unit.State>()
		{
			{"walking", Unit.State.Walking},
			{"standing", Unit.State.Standing},
			{"hurt", Unit.State.Hurt},
			{"attacking", Unit.State.Attacking},
			{"attackingwhilehurt", Unit.State.AttackingWhileHurt},
			{"dying", Unit.State.Dying},
			{"superpower", Unit.State.Superpower},
			{"enteringlevel", Unit.State.EnteringLevel}
		};

		public SwapAnimationEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
		{
			Dictionary<string, fsData> dictionary = config["Params"].AsDictionary;
			
			string paramString = JSONUtils.ParseString("State", dictionary, null);
			
			stateToBeReplaced = GetState(paramString);
			swappedAnimationName = JSONUtils.ParseString("AnimationName", dictionary, null);
		}

		private Unit.State GetState(string stateString)
		{
			// For example, "AttackingWhileHurt" becomes "attackingwhilehurt" and maps to
			// Unit.State.AttackingWhileHurt. A name missing from the table makes the indexer
			// throw, so a bad config fails when the effect is constructed.
			stateString = stateString.ToLower();
			Unit.State State = stateMapping[stateString];
			return State;
		}
		
		protected override void Activate (int unitId)
		{
			Unit character = GetCharacter(unitId);
			if (character == null) 
			{
				return;
			}

			Dictionary<int, string[]> directionToAnimation;
			
			// With animation name "Fire", Right maps to ["Fire_Side", "Fire"], while Left maps
			// only to ["Fire_Side_Left"] with no bare-name entry.
			directionToAnimation = new Dictionary<int, string[]>()
			{
				{(int)Direction.Left , GetAnimationWithAffix("_Side_Left", false)},
				{(int)Direction.Right, GetAnimationWithAffix("_Side")},
				{(int)Direction.Up, GetAnimationWithAffix("_Up")},
				{(int)Direction.Down, GetAnimationWithAffix("_Down")}
			};
		
			character.animationHandler.SetOverrideAnimation(stateToBeReplaced, directionToAnimation);
		}

		/// <summary>
		/// The suffixed name always comes first; the bare name follows only when addDefault is
		/// true.
		/// </summary>
		private string[] GetAnimationWithAffix(string affix, bool addDefault = true)
		{
			if (addDefault)
			{
				return new string[] { swappedAnimationName + affix, swappedAnimationName };
			}
			return new string[] { swappedAnimationName + affix };
		}
		
		protected override void Deactivate (int unitId)
		{
			Unit character = GetCharacter(unitId);
			
			if (character == null) 
			{
				return;
			}
			
			// The reset call takes no state, so it is not limited to stateToBeReplaced.
			character.animationHandler.ResetOverriddenAnimations();
		}
	}
}
