/*
 * Derives every sound event and parameter name for one id from fixed prefixes and suffixes, with
 * no per-field configuration.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire {
    [Serializable]
    public struct SoundInfo {
        public readonly string meleeAttack;
        public readonly string rangedAttack;
        public readonly string stopMeleeAttack;
        public readonly string stopRangedAttack;
		public readonly string rangedAttackFired;
        public readonly string attackHits;
        public readonly string takeDamage;
        public readonly string defeat;
        public readonly string spawn;
        public readonly string super;
        public readonly string grounded;
        public readonly string spawning;
        public readonly string spawnpower;
        public readonly string deathpower;
        public readonly string spawnpower2;
        public readonly string deathpower2;
        public readonly string frozen;
        public readonly string unfrozen;
        public readonly string speed;
        public readonly string bossAppear;
        public readonly string movementRTCP;
        public readonly string volumeRTCP;

        /// <summary>
        /// For id "Orc", meleeAttack is "PlayOrcAttackM", stopMeleeAttack is "StopOrcAttackM" and
        /// rangedAttackFired is "PlayOrcAttackR2". A null id concatenates as empty, giving
        /// "PlayAttackM", and a default SoundInfo has every field null.
        /// </summary>
        public SoundInfo(string id) {
            meleeAttack = "Play" + id + "AttackM";
            rangedAttack = "Play" + id + "AttackR";
			rangedAttackFired = "Play" + id + "AttackR2";
            stopMeleeAttack = "Stop" + id + "AttackM";
            stopRangedAttack = "Stop" + id + "AttackR";
            attackHits = "Play" + id + "AttackHit";
            takeDamage = "Play" + id + "Damage";
            defeat = "Play" + id + "Defeat";
            spawn = "Play" + id + "Spawn";
            super = "Play" + id + "Super";
            grounded = "Play" + id + "Grounded";
            spawning = "Play" + id + "Spawning";
            spawnpower = "Play" + id + "Spawnpower";
            deathpower = "Play" + id + "Deathpower";
            spawnpower2 = "Play" + id + "Spawnpower2";
            deathpower2 = "Play" + id + "Deathpower2";
            bossAppear = "Play" + id + "BossAppear";
            // Freeze and unfreeze use Pause and Resume prefixes with no suffix, giving "PauseOrc"
            // and "ResumeOrc".
            frozen = "Pause" + id;
            unfrozen = "Resume" + id;
            // These three put the descriptive word first, giving "MovementOrc", "VolumeAmountOrc"
            // and "SpeedAmountOrc".
            movementRTCP = "Movement" + id;
            volumeRTCP = "VolumeAmount" + id;
            speed = "SpeedAmount" + id;
        }
    }
}
