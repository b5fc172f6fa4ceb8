using System.Collections.Generic;

using UnityEngine;


namespace PrivoTro.DragonFire {
    public class WeaponSystem{

		public static void ActivateWeapon(Weapon w, Player p)
		{
			if (w == null)
			{
				Debug.LogError($"Trying to initialize an empty weapon for player {p}");
				return;
			}

			// Mana is spent before hero properties change, with no check that enough is available
			// here.
			p.Mana.CurrentMana -= w.activationCost;

			Unit hero = p.Hero;

			UpdateHeroProperties(w, hero);

			UpdateHeroAnimation(w, hero);
		}

		private static void UpdateHeroProperties(Weapon w, Unit hero) {
			hero.SetProperty(Unit.Property.Damage, new RevertablePropertyRandomInt(w.damage));
			hero.SetProperty(Unit.Property.Projectile, w.projectileConfig);
			hero.SetPropertyValue(Unit.Property.HasProjectile, w.hasProjectile);
			hero.SetProperty(Unit.Property.KnockbackImpulse, new RevertablePropertyRandomFloat(w.knockbackImpulse));
			hero.SetPropertyValue(Unit.Property.KnockbackAngleDeg, w.knockbackAngleDeg);
			hero.SetPropertyValue(Unit.Property.AttackRange, w.attackRange);
			hero.SetPropertyValue(Unit.Property.TimeInBetweenAttacks, w.timeInBetweenAttacks);
			hero.SetProperty(Unit.Property.ActiveHeroWeapon, w);
		}

		private static void UpdateHeroAnimation(Weapon w, Unit hero) 
		{
			// if weapon does not have animation, ignore
			if (w.animationName == null)
				return;

			// this is based on old animation structure, don't worry too much about it
			// prepare object which represent our new animation dependencies

			// к сожалению имена направлений были вшиты в каждую из анимаций... :(
			int[] directions = new int[4] {0, 2, 3, 1};
			string[] directionshNames = new string[4] {"Up", "Side_Left", "Side", "Down"};

			Dictionary<Unit.State, string> overridesDescription = new Dictionary<Unit.State, string>()
			{
				{ Unit.State.Attacking, "Attack" },
				{ Unit.State.Standing, "Idle" },
				{ Unit.State.Walking, "Walk" },
				{ Unit.State.Hurt, "GotHit" },
				{ Unit.State.Flying, "GotHit" },
				{ Unit.State.AttackingWhileHurt, "AttackGotHit" }
			};

			// get instance of character animation handler
			CharacterAnimationHandler handler = hero.GetComponent<CharacterAnimationHandler>();

			// compose specific animations and store them in the handler
			foreach (KeyValuePair<Unit.State, string> overridesPair in overridesDescription)
			{
				Dictionary<int, string[]> overridesByDirection = new Dictionary<int, string[]>();

				for(int i = 0; i < directions.Length; ++i)
				{
					string weaponSpecific = overridesPair.Value + "_" + w.animationName + "_" + directionshNames[i];
					string directionTail = overridesPair.Value + "_" + directionshNames[i];
					// Candidates in order: weapon-specific, per-direction, then plain state name,
					// e.g. "Attack_Axe_Up", "Attack_Up", "Attack".
					overridesByDirection[ directions[i] ] = new string[] {
						weaponSpecific,
						directionTail,
						overridesPair.Value
					};
				}

				handler.SetOverrideAnimation(overridesPair.Key, overridesByDirection);
			}

			// mark that we need to reset animations
			HeroGearHandler gearHandler = hero.GetComponent<HeroGearHandler>();
            // Gear is reset before the animation restart so the restart uses the new overrides.
            gearHandler.Reset();
			handler.RequestAnimationRestart(false);
		}
    }
}
