/*
 * Maps a character's animation names to behaviour states and, from those, to the visual effect of
 * the card's matching power. An animation name is looked up in the state table. The state decides
 * whether the animation loops and picks a power trigger type. The enabled power with that trigger
 * is then scanned for a visual-effect node aimed at the caster. The card config is fetched once in
 * the constructor and used by every lookup.
 */
using System;
using System.Collections.Generic;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
    public class CharacterData
    {
        /// <summary>
        /// Each state key maps to the animation names that belong to it. shouldLoop and
        /// powerTriggerType use the same state keys, so a new state needs an entry in all three
        /// tables.
        /// </summary>
        static Dictionary<string, string[]> stateMappings = new Dictionary<string, string[]>
            {
                { "Standing",   new string[]{ "Idle_Down", "Idle_Side", "Idle_Side_Left", "Idle_Up", "Idle" } },
                { "Walking",    new string[]{ "Walk_Down", "Walk_Side", "Walk_Side_Left", "Walk_Up" } },
                { "Flying",     new string[]{ "GotHit_Down", "GotHit_Side", "GotHit_Side_Left", "GotHit_Up" } },
                { "Attacking",  new string[]{ "Attack_Down", "Attack_Side", "Attack_Side_Left", "Attack_Up", "AttackGotHit_Down", "AttackGotHit_Side", "AttackGotHit_Side_Left", "AttackGotHit_Up" } },
                { "Dying",      new string[]{ "Death", "Death_Left", "Death_2", "Death_2_Left", "Death_1", "Death_2" } },
                { "Superpower", new string[]{ "SuperPower", "SuperPower_Left" } },
                { "EnteringLevel", new string[]{ "Spawn", "Spawn_Left" } },
                { "CastSpell", new string[]{ "Cast_Spell_Phone" } },
                { "CastCard", new string[]{ "Cast_Card_Phone_Front", "Cast_Card_Phone_Up", "Cast_Card_Phone_Side", "Cast_Card_Phone_Side_Left" } },
            };

        static Dictionary<string, bool> shouldLoop = new Dictionary<string, bool>
            {
                { "Standing",     true },
                { "Walking",      true },
                { "Flying",       false },
                { "Attacking",    false },
                { "Dying",        false },
                { "Superpower",   false },
                { "EnteringLevel",false },
                { "CastSpell",    false },
                { "CastCard",    false },
            };

        static Dictionary<string, PrivoTro.DragonFire.PowerSystem.TriggerType> powerTriggerType = new Dictionary<string, PrivoTro.DragonFire.PowerSystem.TriggerType>
            {
                { "Standing",     PrivoTro.DragonFire.PowerSystem.TriggerType.CardPlayed },
                { "Walking",      PrivoTro.DragonFire.PowerSystem.TriggerType.CardPlayed },
                { "Flying",       PrivoTro.DragonFire.PowerSystem.TriggerType.Attacked },
                { "Attacking",    PrivoTro.DragonFire.PowerSystem.TriggerType.CardPlayed },
                { "Dying",        PrivoTro.DragonFire.PowerSystem.TriggerType.Death },
                { "Superpower",   PrivoTro.DragonFire.PowerSystem.TriggerType.ChargedPowerActivated },
                { "EnteringLevel",PrivoTro.DragonFire.PowerSystem.TriggerType.EnteredBattleField },
                { "CastSpell",    PrivoTro.DragonFire.PowerSystem.TriggerType.CardPlayed },
                { "CastCard",    PrivoTro.DragonFire.PowerSystem.TriggerType.CardPlayed },
            };

        public string charName { get; private set; }
        CardConfig      cardConfig;
        
        public CharacterData(string charName)
        {
            this.charName = charName;
            // A missing card is only logged; the object is still built with a null config.
            this.cardConfig = CardConfigs.GetCard( charName );
            if ( this.cardConfig == null )
            {
                UnityEngine.Debug.LogError("Could not get card " + charName);
            }
        }

        PrivoTro.DragonFire.PowerSystem.Power GetPower( PrivoTro.DragonFire.PowerSystem.TriggerType type )
        {
            if ( cardConfig.powers == null )
                return null;

            // Returns the first enabled power whose trigger matches, or null if none does.
            return cardConfig.powers.Find( (PrivoTro.DragonFire.PowerSystem.Power power) => { return power.triggerType == type && power.enabled; } );
        }
        
        public void GetCharAnimData( string animName, out string state, out bool doLoop)
        {
            state = GetStateKeyForAnimation(animName);

            // Animations that match no state default to looping.
            doLoop = true;

            if ( state != null )
            {
                doLoop = shouldLoop[state];
            }
        }

        public string GetVisualEffectName( string animName, string state )
        {
            if ( state == null )
                return null;

            // The trigger type is looked up by state; a state mapped to None yields no effect.
            if ( powerTriggerType[state] == TriggerType.None )
                return null;

            Power power = GetPower( powerTriggerType[state] );
            if ( power == null )
                return null;

            string s = null;
            bool valid = false;

            // Walks the nodes in order. Each Selector resets validity and only a CasterSelector
            // sets it, so an effect node counts only while the last selector seen targets the
            // caster; effects before any selector are skipped. For nodes [CasterSelector,
            // VisualEffect A, OtherSelector, VisualEffect B], only A is taken. When several
            // effects qualify, the last one wins.
            foreach ( var node in power.nodes )
            {
                if (node is Selector)
                {
                    valid = false;
                    if ( node is CasterSelector )
                    {
                        valid = true;
                    }
                }

                if ( valid && node is EffectNode )
                {
                    var effect = node as EffectNode;
                    if ( effect.config["Type"].AsString == "VisualEffect" )
                    {
                        s = effect.config["Params"].AsDictionary["AssetId"].AsString;
                    }
                }
            }

            return s;
        }

        string GetStateKeyForAnimation( string animName )
        {
            string state = null;

            // Returns the state of the first list that contains the name. The break leaves the
            // inner loop and the outer check ends the scan once a match is found. Null means no
            // list holds the name.
            foreach ( var kvp in stateMappings )
            {
                foreach ( string value in kvp.Value )
                {
                    if (value == animName)
                    {
                        state = kvp.Key;
                        break;
                    }
                }

                if (state != null)
                    break;
            }

            return state;
        }
    }
}
