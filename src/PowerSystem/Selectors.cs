/*
 * Defines the selection steps of the power system and the data they pass along. Each Selector
 * subclass overrides Transform, which reads per-cast named values such as the caster's team,
 * caster id or hit position, queries the battle logic's units and rewrites the given Selection in
 * place, so the output of one step becomes the input of the next. Selectable is a value type
 * holding one unit id, position or team, with equality and binary encoding that depend on its
 * type. Selection is an ordered list of them tagged with one type, written to or read from a
 * stream as a type byte, a count and the payloads. SimulatedSelections groups selections by effect
 * for lookup, and TagTools builds and parses tag strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem {

    /// <summary>
    /// Replaces the selection with a single Team entry for the caster's team, taken from the
    /// CastTeam named value.
    /// </summary>
    public class FriendlyTeamSelector : Selector {
        public FriendlyTeamSelector(fsData config) : base(config) {}
        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            // The clear happens before the lookup, so when CastTeam is missing the input is
            // already empty, with type Team, when the exception propagates.
            input.Clear(Selectable.Type.Team);
            object value;
            bool found = namedValues.TryGetValue(NamedValues.CastTeam, out value);
            if (found) {
                Team team = (Team)((int)value);
                input.Add(new Selectable(team));
            } else {
                throw new System.ArgumentException(GetType().Name + " used without named value CastTeam being available");
            }
        }
    }

    /// <summary>
    /// Replaces the selection with one Position entry from the HitPosition named value, with a zero
    /// vector passed as the fallback when that value is absent.
    /// </summary>
    public class HitPositionSelector : Selector {
        public HitPositionSelector(fsData data) : base(data) {}
        public override void Transform(Dictionary<string, object> namedValues, Selection input) { 
            Vector3 hitPosition = NamedValues.GetNamedValueValue<Vector3>(namedValues, NamedValues.HitPosition, new Vector3());
            input.Clear(Selectable.Type.Position);
            input.Add(new Selectable(hitPosition));
        }
    }

    /// <summary>
    /// Replaces the selection with the unit whose id is stored under LastSpawned, or with an empty
    /// Unit selection if that id no longer resolves to a unit.
    /// </summary>
    public class LastSpawnedUnitSelector : Selector {
        public LastSpawnedUnitSelector(fsData data) : base(data) {}
        public override void Transform(Dictionary<string, object> namedValues, Selection input) { 
            // Indexing the dictionary directly means a missing LastSpawned value throws
            // KeyNotFoundException rather than producing an empty selection.
            int lastSpawnedUnit = (int)namedValues[NamedValues.LastSpawned];
            Unit selectedUnit = logic.GetCharacter(lastSpawnedUnit);

            input.Clear(Selectable.Type.Unit);
            if(selectedUnit != null) {
                // The entry is built from the id only, so its position is Vector3.zero; a later
                // step that needs a location must look the unit up again.
                input.Add(new Selectable(lastSpawnedUnit));
            }
        }
    }

    /// <summary>
    /// Copies a named value into the selection, converting by its runtime type. A Vector3 becomes
    /// one Position entry, while an int is treated as a unit id and becomes a Unit or a Position
    /// entry depending on the configured SelectableOutputType.
    /// </summary>
    public class NamedValueSelector : Selector {
        string namedValueName;
        Selectable.Type selectableOutputType;
        /// <summary>
        /// Not read from the configuration; Transform overwrites it on every call from the runtime
        /// type of the named value.
        /// </summary>
        Selectable.Type selectableInputType;

        public NamedValueSelector(fsData json) : base(json) {
            Dictionary<string, fsData> parameters = json.AsDictionary["Params"].AsDictionary;
            namedValueName = JSONUtils.ParseString("NamedValueName", parameters);
            string outputType = JSONUtils.ParseString("SelectableOutputType", parameters);
            // Enum.Parse matches the configured text against the Selectable.Type member names and
            // throws if none matches, so a bad SelectableOutputType fails at construction rather
            // than at cast time.
            selectableOutputType = (Selectable.Type)System.Enum.Parse(typeof(Selectable.Type), outputType);
        }

        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            object value;
            bool found = namedValues.TryGetValue(namedValueName, out value);
            if (found) {
                // This calls the private GetType(object) overload below, which maps Vector3 to
                // Position and int to Unit and throws for anything else. The parameterless
                // GetType() in the error messages is the ordinary object.GetType().
                selectableInputType = GetType(value);
                // A position input ignores selectableOutputType entirely.
                if (selectableInputType == Selectable.Type.Position) {
                    Vector3 position = (Vector3)namedValues[namedValueName];
                    input.Clear(Selectable.Type.Position);
                    input.Add(new Selectable(position));
                } else if (selectableInputType == Selectable.Type.Unit) { 
                    // An output type of Empty matches no case, so in that case the selection is
                    // left untouched.
                    switch (selectableOutputType) {
                        case Selectable.Type.Position: {
                            SelectPosition(namedValues, input);
                            break;
                        }
                        case Selectable.Type.Unit: {
                            SelectUnit(namedValues, input);
                            break;
                        }
                        case Selectable.Type.Team: {
                            throw new System.NotImplementedException();
                        }
                    }
                } else {
                    throw new System.NotImplementedException("Not implemented for " + namedValueName + " type: " + selectableInputType);
                }
            } else {
                throw new System.ArgumentException(GetType().Name + " used without named value " + namedValueName + " being available");
            }
        }

        /// <summary>
        /// Produces a Unit entry carrying the unit's position; if the id no longer resolves to a
        /// unit, the result is an empty Unit selection.
        /// </summary>
        void SelectUnit(Dictionary<string, object> namedValues, Selection input) {
            int unitId = (int)namedValues[namedValueName];
            Unit selectedUnit = logic.GetCharacter(unitId);

            input.Clear(Selectable.Type.Unit);
            if (selectedUnit != null) {
                input.Add(new Selectable(unitId, selectedUnit.position));
            }
        }

        /// <summary>
        /// Resolves the id through BattleField.Instance.handler.Logic rather than the inherited
        /// logic member and uses the unit's transform position. A missing unit yields an empty
        /// Position selection.
        /// </summary>
        void SelectPosition(Dictionary<string, object> namedValues, Selection input) {
            int unitId = (int)namedValues[namedValueName];
            Unit selectedUnit = BattleField.Instance.handler.Logic.GetCharacter(unitId);

            input.Clear(Selectable.Type.Position);
            if (selectedUnit != null) {
                Vector3 position = selectedUnit.transform.position;
                Selectable selectable = new Selectable(position);
                input.Add(selectable);
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a boxed long, float or enum is rejected even where a
        /// conversion would exist.
        /// </summary>
        private Selectable.Type GetType(object namedValue) {
            Type type = namedValue.GetType();
            if (type == typeof(Vector3)) {
                return Selectable.Type.Position;
            } else if (type == typeof(int)) {
                return Selectable.Type.Unit;
            } else {
                throw new System.ArgumentException(namedValue + " type not supported");
            }
        }
    }

    /// <summary>
    /// Works like NearestUnitsSelector with two differences. The source unit of a Unit entry is
    /// looked up with GetAnyCharacter instead of GetCharacter, and candidates for which the
    /// pathfinding reports the source point as behind lava are dropped.
    /// </summary>
    public class NearestUnitsOnGroundSelector : NearestUnitsSelector {
        public NearestUnitsOnGroundSelector(fsData json) : base(json) {
        }


        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            UpdateConstants(amount, namedValues);
            int tmp_amount = amount.EvaluateInt();
            UpdateConstants(maxDist, namedValues);
            float tmp_maxDist = maxDist.EvaluateFloat();
            SideFilter sideFilter = CreateSideFilter(namedValues);

            HashSet<int> selected = new HashSet<int>();

            foreach(Selectable selectable in input) {
                Vector3 point = selectable.position;
                if(selectable.type == Selectable.Type.Unit) {
                    Unit source = logic.GetAnyCharacter(selectable.unitId);
                    if (source == null) {
                        continue;
                    }
                    point = source.transform.position;
                }
                string powerName = power.uniqueId + NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.PowerRandomUniqueId, -1);

                List<Pair<Unit, float>> units = new List<Pair<Unit, float>>();
                foreach(KeyValuePair<int, Unit> kvp in logic.units) {
                    Unit unit = kvp.Value;
                    // Reset to zero for every candidate before IsTargetBehindLava receives it by
                    // ref.
                    Vector3 lavaEdge = Vector3.zero;
                    if(unit != null 
                        && !selected.Contains(kvp.Key) 
                        && !tagFilter.ShouldFilterOut(new Selectable(kvp.Key, unit.position), powerName, false)
                        && !sideFilter.ShouldFilterOut(new Selectable(kvp.Key, unit.position), String.Empty, false)
                        && !unit.pathfinding.IsTargetBehindLava(point, unit.position, ref lavaEdge))
                    {
                        float distance = (point - unit.transform.position).sqrMagnitude;
                        float dist = tmp_maxDist + unit.sidelineCollisionRadius * PlayerConfig.UnitColliderInRangeScale;
                        if (distance <= dist * dist) {
                            units.Add(new Pair<Unit, float>(unit, distance));
                        }
                    }
                }

                units.Sort((Pair<Unit, float> x, Pair<Unit, float> y) => { return x.second.CompareTo(y.second); });
                int current = 0;
                int casterId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
                foreach(Pair<Unit, float> pair in units) {
                    bool self = pair.first.id == casterId;
                    if(self && !includeCaster) {
                        continue;
                    }
                    selected.Add(pair.first.id);
                    if(++current == tmp_amount) {
                        break;
                    }
                }
            }

            input.Clear(Selectable.Type.Unit);
            foreach(int i in selected) {
                Vector3 position = Vector3.zero;
                Unit unit = logic.GetCharacter(i);
                if(unit != null) { 
                    position = unit.position;
                }
                input.Add(new Selectable(i, position));
            }
        }
    }
    //From an input unit or position finds Amount of units of within MaximumDistance
    public class NearestUnitsSelector : Selector, IPowerAreaOfEffect, ISelectorWithRadius {
        /// <summary>
        /// Built from the comma-separated Tags and ExcludeTags parameters. Each candidate is
        /// checked with a power name formed from the power's unique id followed by the
        /// PowerRandomUniqueId named value, or -1 when that value is absent.
        /// </summary>
        protected TagFilter tagFilter;
        /// <summary>
        /// Which side to keep relative to the caster's team; it is combined with the CastTeam named
        /// value in CreateSideFilter on every Transform.
        /// </summary>
        protected Side side;
        /// <summary>
        /// When false, the unit matching the CasterId named value is skipped and does not use up
        /// one of the Amount slots.
        /// </summary>
        protected bool includeCaster;

        /// <summary>
        /// These expressions are evaluated again on each Transform after UpdateConstants is called
        /// with the current named values, so Amount and MaximumDistance are read per cast.
        /// </summary>
        protected Expression amount;
        protected Expression maxDist;

        /// <summary>
        /// Parsed from the same Amount and MaximumDistance parameters; GetPowerStats reports them,
        /// and Transform does not read them.
        /// </summary>
        protected CardStatConfigFormula amountVariable;
        protected CardStatConfigFormula maxDistVariable;

        public NearestUnitsSelector(fsData json) : base(json) {

            Dictionary<string, fsData> parameters = json.AsDictionary["Params"].AsDictionary;

            // The defaults are an Amount of 0, which the Transform loop treats as no limit, and a
            // MaximumDistance of 20.
            amount = JSONUtils.ParseExpression("Amount", parameters, "0");
            maxDist = JSONUtils.ParseExpression("MaximumDistance", parameters, "20");
         
            amountVariable = CardStatConfigFormula.parse("Amount", parameters, this);
            maxDistVariable = CardStatConfigFormula.parse("MaximumDistance", parameters, this);

            //Tag filters
            string tags = JSONUtils.ParseString("Tags", parameters, String.Empty);
            string excludeTags = JSONUtils.ParseString("ExcludeTags", parameters, String.Empty);
            tagFilter = new TagFilter(tags, excludeTags);
            //Side filter
            side = JSONUtils.ParseEnum<Side>("Side", parameters, Side.Both);

            includeCaster = JSONUtils.ParseBool("IncludeCaster", parameters, true);
        }

        /// <summary>
        /// Throws when CastTeam is absent, so each Transform of this selector and its subclass
        /// needs the caster's team among the named values.
        /// </summary>
        protected SideFilter CreateSideFilter(Dictionary<string, object> namedValues) {
            object casterTeam;
            bool found = namedValues.TryGetValue(NamedValues.CastTeam, out casterTeam);
            if (found) {
                Team team = (Team)((int)casterTeam);
                return new SideFilter(side, team);
            } else {
                throw new System.ArgumentException(GetType().Name + " used without named value CastTeam being available");
            }
        }

        /// <summary>
        /// For each input entry, gathers the units within reach of its point, sorts them nearest
        /// first and keeps up to Amount of them. The picks for all entries are merged into one id
        /// set, which becomes the new Unit selection.
        /// </summary>
        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            UpdateConstants(amount, namedValues);
            int tmp_amount = amount.EvaluateInt();
            UpdateConstants(maxDist, namedValues);
            float tmp_maxDist = maxDist.EvaluateFloat();
            SideFilter sideFilter = CreateSideFilter(namedValues);

            // Shared across all input entries: a unit picked for one entry is excluded for later
            // entries. Each entry therefore adds up to Amount new units, and the total can reach
            // Amount times the number of entries.
            HashSet<int> selected = new HashSet<int>();

            foreach(Selectable selectable in input) {
                // Position entries are used as given. Unit entries are replaced by the current
                // transform position of that unit, and are skipped entirely if the unit cannot be
                // found.
                Vector3 point = selectable.position;
                if(selectable.type == Selectable.Type.Unit) {
                    Unit source = logic.GetCharacter(selectable.unitId);
                    if (source == null) {
                        continue;
                    }
                    point = source.transform.position;
                }
                // Depends only on the power and the named values, so it has the same value for
                // every input entry.
                string powerName = power.uniqueId + NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.PowerRandomUniqueId, -1);

                List<Pair<Unit, float>> units = new List<Pair<Unit, float>>();
                foreach(KeyValuePair<int, Unit> kvp in logic.units) {
                    Unit unit = kvp.Value;
                    if(unit != null 
                        && !selected.Contains(kvp.Key) 
                        && !tagFilter.ShouldFilterOut(new Selectable(kvp.Key, unit.position), powerName, false)
                        && !sideFilter.ShouldFilterOut(new Selectable(kvp.Key, unit.position), String.Empty, false))
                    {
                        // Squared distances are compared against a squared threshold, which avoids
                        // a square root; sorting by squared distance gives the same order as
                        // sorting by true distance.
                        float distance = (point - unit.transform.position).sqrMagnitude;
                        // Reach grows with each candidate's collision radius. Example:
                        // MaximumDistance 20, sidelineCollisionRadius 1 and
                        // UnitColliderInRangeScale 2 give 22, so a unit qualifies when its squared
                        // distance is at most 484. Height differences count here, and the bound is
                        // inclusive.
                        float dist = tmp_maxDist + unit.sidelineCollisionRadius * PlayerConfig.UnitColliderInRangeScale;
                        if (distance <= dist * dist) {
                            units.Add(new Pair<Unit, float>(unit, distance));
                        }
                    }
                }

                // Sorted nearest first, so the Amount cap keeps the closest qualifying units.
                units.Sort((Pair<Unit, float> x, Pair<Unit, float> y) => { return x.second.CompareTo(y.second); });
                int current = 0;
                int casterId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
                foreach(Pair<Unit, float> pair in units) {
                    bool self = pair.first.id == casterId;
                    if(self && !includeCaster) {
                        continue;
                    }
                    selected.Add(pair.first.id);
                    // current is incremented before the compare, so with Amount 3 the loop stops
                    // after the third kept unit. With Amount 0 or a negative Amount the equality
                    // never holds, and every unit in range is kept.
                    if(++current == tmp_amount) {
                        break;
                    }
                }
            }

            // Positions are read again from each unit at output time. An id whose unit no longer
            // resolves is still emitted, with a zero position.
            input.Clear(Selectable.Type.Unit);
            // HashSet enumeration order is not defined, so the output order need not follow
            // distance.
            foreach(int i in selected) {
                Vector3 position = Vector3.zero;
                Unit unit = logic.GetCharacter(i);
                if(unit != null) { 
                    position = unit.position;
                }
                input.Add(new Selectable(i, position));
            }
        }

        #region ISelectorWithRadius implementation
        /// <summary>
        /// Evaluates the expression without calling UpdateConstants first, so the result reflects
        /// whatever constants the expression currently holds.
        /// </summary>
        public float GetRadius() {
            return maxDist.EvaluateFloat();
        }
        #endregion


        #region IPowerStatUser implementation
        public override void GetPowerStats(CardStatConfigs cardVariables) {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(amountVariable);
            cardVariables.Add(maxDistVariable);
        }

        #endregion
        #region IPowerAreaOfEffect implementation
        /// <summary>
        /// Only an Amount of 0 means unlimited picks in Transform, so only that setting counts as
        /// area of effect; any other value, negative ones included, returns false.
        /// </summary>
        public bool IsAOE() {
            return amount.EvaluateInt() == 0;
        }
        #endregion

    }

    /// <summary>
    /// Replaces the whole selection, whatever its entries, with one Position entry at the
    /// CastPosition named value, using the origin as the fallback when that value is absent.
    /// </summary>
    public class PlayCardPositionSelector : Selector {
        public PlayCardPositionSelector(fsData data) : base(data) {}

        public override void Transform(Dictionary<string, object> namedValues, Selection input) { 
            Vector3 casterPosition = NamedValues.GetNamedValueValue<Vector3>(namedValues, NamedValues.CastPosition, Vector3.zero);
            Selectable position = new Selectable(casterPosition);
            // Clear() keeps the old type, but the Add that follows sets it to Position.
            input.Clear();
            input.Add(position);
        }
    }

    /// <summary>
    /// Produces Amount new Position entries at random points inside the visible battle area,
    /// drawing from the caster's random source.
    /// </summary>
    public class RandomPositionsSelector : Selector {
        Expression amount;
        CardStatConfigFormula amountVariable;

        public RandomPositionsSelector(fsData data) : base(data) {
            Dictionary<string, fsData> parameters = data.AsDictionary["Params"].AsDictionary;
            amount = JSONUtils.ParseExpression("Amount", parameters, "0");
            amountVariable = CardStatConfigFormula.parse("Amount", parameters, this);
        }

        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            UpdateConstants(amount, namedValues);
            int tmp_amount = amount.EvaluateInt();
            // Existing entries are discarded; an Amount of zero or less leaves an empty Position
            // selection.
            input.Clear(Selectable.Type.Position);

            // When the caster is not found, GetUnitRandom returns a new PlayerRandom instead.
            PlayerRandom random = GetUnitRandom(namedValues);
            for (int i = 0; i < tmp_amount; ++i) {
                input.Add(new Selectable(GetRandomPosition(random)));
            }
        }

        Vector3 GetRandomPosition(PlayerRandom random) {
            // The bounds are read on every call, so the points follow the visible area at the time
            // of the cast.
            Bounds bounds = BattleField.Instance.battleAreaBounds.GetVisibleBattleAreaBounds();
            float x, z;
            if(random != null) {
                x = random.RandF(bounds.min.x, bounds.max.x);
                z = random.RandF(bounds.min.z, bounds.max.z);
            } else {
                x = UnityEngine.Random.Range(bounds.min.x, bounds.max.x);
                z = UnityEngine.Random.Range(bounds.min.z, bounds.max.z);
            }
            // Only x and z are drawn at random; y is fixed at 0.
            return new Vector3(x, 0, z);
        }
        public override void GetPowerStats(CardStatConfigs cardVariables) {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(amountVariable);
        }
    }

    /// <summary>
    /// Picks up to Amount distinct entries at random from the incoming unit ids, without
    /// replacement, and outputs them as Unit entries with current positions.
    /// </summary>
    public class RandomUnitsSelector : Selector, IPowerAreaOfEffect {
        Expression amount;

        CardStatConfigFormula amountVariable;

        public RandomUnitsSelector(fsData data) : base(data) {
            Dictionary<string, fsData> parameters = data.AsDictionary["Params"].AsDictionary;
            amount = JSONUtils.ParseExpression("Amount", parameters, "0");
            amountVariable = CardStatConfigFormula.parse("Amount", parameters, this);
        }

        public override void Transform(Dictionary<string, object> namedValues, Selection input) {

            UpdateConstants(amount, namedValues);
            int tmp_amount = amount.EvaluateInt();

            
            List<int> input_ids = new List<int>();
            foreach (Selectable selectable in input) {
                // unitId is taken from every entry regardless of its type; Position and Team
                // entries carry 0 because their constructors set it.
                input_ids.Add(selectable.unitId);
            }
          
            // Sorting makes each pick depend only on the set of ids and the random draw, not on
            // the order the previous step produced.
            input_ids.Sort();

            PlayerRandom random = GetUnitRandom(namedValues);

            input.Clear(Selectable.Type.Unit);

            // Example: Amount 2 with ids [3, 7, 9]. Drawing index 1 takes 7 and leaves [3, 9], and
            // the second draw picks from those two. The loop ends early once the list is empty, so
            // asking for more ids than exist returns all of them.
            for(int i = 0; i < tmp_amount; ++i) {
                if(input_ids.Count == 0) {
                    break;
                }
                int rand;
                if (random != null) {
                    // The draw is bounded by 0 and the current count, and its result is used as an
                    // index into input_ids.
                    rand = random.Rand(0, input_ids.Count);
                } else {
                    rand = UnityEngine.Random.Range(0, input_ids.Count);
                }
                int unitId = input_ids[rand];

                Vector3 position = Vector3.zero;
                Unit unit = logic.GetCharacter(unitId);
                if(unit != null) { 
                    position = unit.position;
                }
                input.Add(new Selectable(unitId, position));

                // Remove drops only the first matching id, so an id present twice in the input can
                // be drawn twice.
                input_ids.Remove(unitId);
            }

        }


        #region IPowerStatUser implementation
        public override void GetPowerStats(CardStatConfigs cardVariables) {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(amountVariable);

        }
        #endregion
        #region IPowerAreaOfEffect implementation
        /// <summary>
        /// Reports single-target even when Amount covers every input unit.
        /// </summary>
        public bool IsAOE() {
            return false;
        }
        #endregion
    }

    /// <summary>
  /// Selectable info. Contains position of selectable or unit ID.
  /// </summary>
    public struct Selectable {
        /// <summary>
    /// Separate element types.
    /// </summary>
        public enum Type {
            /// <summary>
      /// Nothing.
      /// </summary>
            Empty,
            /// <summary>
      /// Unit.
      /// </summary>
            Unit,
            /// <summary>
      /// Position.
      /// </summary>
            Position,
            /// <summary>
      /// Team.
      /// </summary>
            Team,
        }
        
        /// <summary>
    /// Type of the selectable.
    /// </summary>
        public Type type;
        /// <summary>
    /// Position of the selectable.
    /// </summary>
        public Vector3 position;

    /// <summary>
    /// Radius of the selectable.
    /// </summary>
        public float radius;
        
        /// <summary>
    /// ID of the unit.
    /// </summary>
        public int unitId;

        /// <summary>
    /// Team.
    /// </summary>
        public Team team;

        /// <summary>
    /// Initializes a new instance of the <see cref="Selectable"/> struct.
    /// </summary>
    /// <param name='t'>
    /// Team of the selectable.
    /// </param>
        public Selectable(Team t) {
            // A struct constructor must assign every field, which is why each overload also sets
            // the fields its type does not use.
            team = t;
            position = Vector3.zero;
            radius = 0;
            type = Type.Team;
            unitId = 0;
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selectable"/> struct.
    /// </summary>
    /// <param name='unitId'>
    /// ID of the unit.
    /// </param>
    /// <param name='position'>
    /// Position of the selectable.
    /// </param>
        public Selectable(int unitId, Vector3 position) {
            this.position = position;
            radius = 0;
            type = Type.Unit;
            this.unitId = unitId;
            team = Team.Both;
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selectable"/> struct.
    /// </summary>
    /// <param name='unitId'>
    /// ID of the unit.
    /// </param>
        public Selectable(int unitId) {
            position = Vector3.zero;
            radius = 0;
            type = Type.Unit;
            this.unitId = unitId;
            team = Team.Both;
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selectable"/> struct.
    /// </summary>
    /// <param name='position'>
    /// Position of the selectable.
    /// </param>
        public Selectable(Vector3 position) {
            type = Type.Position;
            this.position = position;
            radius = 0;
            unitId = 0;
            team = Team.Both;
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selectable"/> struct.
    /// </summary>
    /// <param name='type'>
    /// Type of the selectable.
    /// </param>
    /// <param name='rd'>
    /// Binary stream to read the data from.
    /// </param>
        public Selectable(Type type, System.IO.BinaryReader rd) {
            // Reads exactly the payload Serialize writes for the same type: three floats for
            // Position, one Int32 for Unit, one byte for Team, and nothing for Empty. The type
            // itself is not read from the stream here; Selection supplies it.
            this.type = type;
            if (type == Type.Position) {
                // The position read from the stream passes through
                // NetworkUnitHandler.CheckAndFlip, as it does on the write side in Serialize.
                position = NetworkUnitHandler.CheckAndFlip(new Vector3(rd.ReadSingle(), rd.ReadSingle(), rd.ReadSingle()));
                radius = 0;
            } else {
                position = Vector3.zero;
                radius = 0;
            }
            unitId = type == Type.Unit ? rd.ReadInt32() : 0;
            team = type == Type.Team ? (Team)rd.ReadByte() : Team.Both;
        }

        /// <summary>
    /// Serializes the selectable data to be sent to server.
    /// </summary>
    /// <param name='wr'>
    /// Binary stream to write the data in.
    /// </param>
        public void Serialize(System.IO.BinaryWriter wr) {
            // Radius is never written, so a deserialized entry always has a radius of 0.
            switch (type) {
                case Type.Unit: wr.Write(unitId); break;
                case Type.Position:
                    // The local copy hides the field, so the stored position is left as it was.
                    Vector3 position = NetworkUnitHandler.CheckAndFlip(this.position);
                    wr.Write(position.x);
                    wr.Write(position.y);
                    wr.Write(position.z);
                    break;
                case Type.Team:
                    wr.Write((byte)team);
                    break;
            }
        }

        /// <summary>
        /// Delegates to ==, so List.Contains and other default comparers use the type-specific
        /// comparison and ignore radius.
        /// </summary>
        public override bool Equals(object obj ) {
            if ( obj == null )
                return false;
            if ( obj.GetType() != GetType() )
                return false;
            Selectable other = ( Selectable ) obj;
            return other == this;
        }
        /// <summary>
        /// Combines the type hash by XOR with the hash of the one field that == compares, so equal
        /// selectables hash equally; Empty entries hash by type alone.
        /// </summary>
        public override int GetHashCode() {
            int typeHash = type.GetHashCode();
            int idtypeHash = 0;
            switch ( type ) {
                case Type.Unit:
                    idtypeHash = unitId.GetHashCode();
                    break;
                case Type.Position:
                    idtypeHash = position.GetHashCode();
                    break;
                case Type.Team:
                    idtypeHash = team.GetHashCode();
                    break;
            }
            int value = typeHash ^ idtypeHash;
            return value;
        }

        /// <summary>
        /// EqualityComparer&lt;T&gt;.Default uses Equals, so positions must match exactly in each
        /// component rather than within the tolerance of Unity's Vector3 ==.
        /// </summary>
        private static bool Compare<T>(T x , T y) {
            return EqualityComparer<T>.Default.Equals(x, y);
        }
        /// <summary>
        /// The types must match first. After that, only the field belonging to that type is
        /// compared, so a Unit entry with an out-of-date position still equals another with the
        /// same id.
        /// </summary>
        public static bool operator ==( Selectable a , Selectable b ) {
            if ( false == Compare(a.type, b.type) )
                return false;
            switch ( a.type ) {
                case Selectable.Type.Unit:
                    return Compare(a.unitId, b.unitId);
                case Selectable.Type.Position:
                    return Compare(a.position, b.position);
                case Selectable.Type.Team:
                    return Compare(a.team, b.team);
            }
            // Reached when both sides are Empty, because that type has no case above.
            throw new Exception("Invalid type " + a.type);
        }
        public static bool operator !=( Selectable a , Selectable b ) {
            return !(a == b);
        }
    }

    /// <summary>
    /// Holds a set of simulated selections, each tied to an impact, an effect and a node, together
    /// with flags for area, aura, select-everything and radius.
    /// </summary>
    public class SimulatedSelections {
        public bool isAOE;
        public bool isAura;
        public bool selectsEverything;
        public float radius;

        public List<SimulatedSelection> selections;

        public Effect.Impact generalImpact;

        public SimulatedSelections() {
        }

        /// <summary>
        /// An area power is valid in any case; otherwise a non-empty selection or selectsEverything
        /// is needed. For non-area powers SelectionValid is evaluated first, so selections must be
        /// set even when selectsEverything is true.
        /// </summary>
        public bool IsValid() {
            return (!isAOE && SelectionValid()) || isAOE || selectsEverything;
        }

        private bool SelectionValid() {
            for (int i = 0; i < selections.Count; i++) {
                if (selections[i].selection.Count > 0) {
                    return true;
                }
            }

            return false;
        }

        // returns a selection matching specific effect, where corresponding effect impact was caused
        // if no effect is passed as parameter function returns selection for single target selectors
        public Selection GetSimulatedSelectionForEffect(Effect effect) {
            // With no effect given, the first entry that has no effect attached is returned.
            if (effect == null) {
                for (int i = 0; i < selections.Count; ++i) {
                    if (selections[i].effectForSelection == null) {
                        return selections[i].selection;
                    }
                }
                return new Selection();
            }
            for (int i = 0; i < selections.Count; ++i) {
                // Effects are matched by their owner's indexInsidePower rather than by reference,
                // so a different Effect object in the same owner slot matches. The stored
                // Selection itself is returned, not a copy, so callers that change it change the
                // stored one.
                if (selections[i].effectForSelection != null && selections[i].effectForSelection.owner.indexInsidePower == effect.owner.indexInsidePower) {
                    return selections[i].selection;
                }
            }

            // No match yields a new empty Selection of type Empty, never null.
            return new Selection();
        }

        /// <summary>
        /// One recorded selection with the impact, effect and node it belongs to; an entry with a
        /// null effect is what GetSimulatedSelectionForEffect(null) returns.
        /// </summary>
        public class SimulatedSelection {
            public Effect.Impact impact;
            public Effect effectForSelection;
            public Node nodeForSelection;
            public Selection selection;
        }
    }

    /// <summary>
/// Selection info. Holds selectables and their type.
/// </summary>
    public class Selection : IEnumerable<Selectable> {
        /// <summary>
    /// Type of the selectables.
    /// </summary>
        public Selectable.Type type {
            get;
            set;
        }

        /// <summary>
    /// List of elements inside the specific selection.
    /// </summary>
        List<Selectable> selectables;

        /// <summary>
    /// Initializes a new instance of the <see cref="Selection"/> class.
    /// </summary>
        public Selection() {
            selectables = new List<Selectable>();
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selection"/> class.
    /// </summary>
    /// <param name='rd'>
    /// Binary stream to read the data from.
    /// </param>
        public Selection(System.IO.BinaryReader rd) {
            // Reads the layout Serialize writes: one type byte, an Int32 count, then count
            // payloads, all decoded with that single type. Example: two positions take 1 + 4 + 2 ×
            // 12 = 29 bytes.
            selectables = new List<Selectable>();
            type = (Selectable.Type)rd.ReadByte();
            int count = rd.ReadInt32();
            for (int i = 0; i < count; ++i) {
                selectables.Add(new Selectable(type, rd));
            }
        }

        /// <summary>
    /// Initializes a new instance of the <see cref="Selection"/> class.
    /// </summary>
    /// <param name='other'>
    /// Source selection.
    /// </param>
        public Selection(Selection other) {
            // Copies the list, so adding to or removing from one selection leaves the other alone;
            // because Selectable is a struct, the entries are copied too.
            selectables = new List<Selectable>(other.selectables);
            type = other.type;
        }

        /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// The enumerator.
    /// </returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
    /// Writes the current selection to be sent to the server.
    /// </summary>
    /// <param name='wr'>
    /// Binary stream to write the data in.
    /// </param>
        public void Serialize(System.IO.BinaryWriter wr) {
            // One type byte covers all entries, so a reader decodes every following payload as
            // that type.
            wr.Write((byte)type);
            wr.Write(selectables.Count);
            foreach (var selectable in selectables) {
                selectable.Serialize(wr);
            }
        }

        /// <summary>
    /// Gets the count of elements in the selection.
    /// </summary>
    /// <value>
    /// The count of elements.
    /// </value>
        public int Count {
            get {
                return selectables.Count;
            }
        }

        /// <summary>
    /// Indexer for selection elements.
    /// </summary>
    /// <value>
    /// The element at the given position.
    /// </value>
    /// <param name='index'>
    /// Index.
    /// </param>
        public Selectable this[int index] {
            get {
                return selectables[index];
            }
            set {
                selectables[index] = value;
            }
        }

        /// <summary>
    /// Removes the element at the given index.
    /// </summary>
    /// <param name='index'>
    /// Index of the element to remove.
    /// </param>
        public void RemoveAt(int index) {
            selectables.RemoveAt(index);
        }

        /// <summary>
    /// Removes all the elements in the selection.
    /// </summary>
        public void Clear() {
            selectables.Clear();
        }

        /// <summary>
    /// Removes all the elements and sets a new type.
    /// </summary>
    /// <param name='type'>
    /// The new element type for the selection.
    /// </param>
        public void Clear(Selectable.Type type) {
            // Selectors call this before filling the selection so that an empty result still
            // carries the intended output type, since otherwise only Add would set it.
            this.type = type;
            selectables.Clear();
        }

        /// <summary>
    /// Adds the specific element into the selection.
    /// </summary>
    /// <param name='s'>
    /// The element to add.
    /// </param>
    /// <remarks>
    /// Selectable type is inferred from the last added element.
    /// </remarks>
        public void Add(Selectable s) {
            selectables.Add(s);
            // The selection's type follows the most recently added entry and overrides any type
            // set by Clear(type).
            type = s.type;
        }

        /// <summary>
    /// Changes the selection type without changing the contents.
    /// </summary>
    /// <param name='type'>
    /// The new type.
    /// </param>
    /// <remarks>
    /// No conversion is made for the actual values.
    /// </remarks>
        public void ChangeType(Selectable.Type type) {
            // UnitsToPositionsSelector uses this, changing the type and then replacing entries one
            // by one.
            this.type = type;
        }

        /// <summary>
    /// Check whether a specific selectable is contained within the selection or not.
    /// </summary>
    /// <returns>
    /// True if present.
    /// </returns>
    /// <param name='s'>
    /// The element to test.
    /// </param>
        public bool Contains(Selectable s) {
            // Relies on Selectable.Equals, so entries match by type plus id, position or team.
            return selectables.Contains(s);
        }

        #region IEnumerable implementation
        /// <summary>
    /// Gets the enumerator for the selection.
    /// </summary>
    /// <returns>
    /// The enumerator.
    /// </returns>
        public IEnumerator<Selectable> GetEnumerator() {
            return selectables.GetEnumerator();
        }
        #endregion
    }

    /// <summary>
    /// Base for every selection step: Transform rewrites the given Selection in place from the
    /// named values rather than returning a new one.
    /// </summary>
    public abstract class Selector : Node {

        public abstract void Transform(Dictionary<string, object> namedValues, Selection input);

        public Selector(fsData data) : base(data) { }

        /// <summary>
        /// Looks up the caster through the CasterId named value in the battle logic's units and
        /// returns that unit's random source. If either lookup fails, it returns a new
        /// PlayerRandom(0, -1).
        /// </summary>
        protected PlayerRandom GetUnitRandom(Dictionary<string, object> namedValues) {
            object casterObject;
            bool found = namedValues.TryGetValue(NamedValues.CasterId, out casterObject);
            Unit unit;
            if (found && BattleField.Instance.handler.Logic.units.TryGetValue((int)casterObject, out unit)) {
                return unit.random;
            }
            return new PlayerRandom(0, -1);
        }

    }

    /// <summary>
    /// Replaces the selection with the unit named by TriggerTargetId and that unit's current
    /// position. A missing value looks up -1, and when no unit is found the result is an empty Unit
    /// selection.
    /// </summary>
    public class TriggerTargetUnitSelector : Selector {
        public TriggerTargetUnitSelector(fsData data) : base(data) { }

        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            input.Clear(Selectable.Type.Unit);

            int targetUnitId = NamedValues.GetNamedValueValue(namedValues, NamedValues.TriggerTargetId, -1);
            Unit unit = logic.GetCharacter(targetUnitId);

            if(unit != null) {
                input.Add(new Selectable(targetUnitId, unit.position));
            }
        }
    }

    //From an input unit or position makes a selection of Units within Radius
    public class UnitsAroundPositionsSelector : Selector, IPowerAreaOfEffect, IPowerAuraEffect, ISelectorWithRadius {
        /// <summary>
        /// Reads Radius, with a default of 0, and its stat description from the Params object.
        /// </summary>
        public UnitsAroundPositionsSelector(fsData json) : base(json) {

            Dictionary<string, fsData> parameters = json.AsDictionary["Params"].AsDictionary;

            radius = JSONUtils.ParseExpression("Radius", parameters, "0");
            radiusVariable = CardStatConfigFormula.parse("Radius", parameters, this);

        }

        Expression radius;
        CardStatConfigFormula radiusVariable;

        /// <summary>
        /// Collects every unit whose horizontal distance from any input position is below the
        /// radius plus the unit's scaled collision radius; a unit found near several positions
        /// appears only once in the id set.
        /// </summary>
        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            UpdateConstants(radius, namedValues);
            float tmp_radius = radius.EvaluateFloat();

            HashSet<int> selected = new HashSet<int>();
            // This local hides the inherited logic member for the rest of the method.
            BattleLogic logic = BattleField.Instance.handler.Logic;

            foreach(Selectable selectable in input) {
                // Only the stored position is used, so a Unit entry built without a position
                // searches around the origin.
                Vector3 position = selectable.position;
                
                foreach (KeyValuePair<int, Unit> kvp in logic.units) {
                    Unit unit = kvp.Value;
                    if (unit != null) {
                        Vector3 diff = position - unit.transform.position;
                        // Zeroing y measures distance on the x–z plane only. Example: Radius 3,
                        // sidelineCollisionRadius 0.5 and scale 2 give r = 4; a unit offset by (3,
                        // 10, 2) has a squared distance of 13 < 16 and is selected despite the
                        // height difference.
                        diff.y = 0.0f;
                        float r = unit.sidelineCollisionRadius * PlayerConfig.UnitColliderInRangeScale + tmp_radius;
                        // The comparison is strict, so a unit exactly at the edge is left out.
                        if(diff.sqrMagnitude < r * r) {
                            selected.Add(kvp.Key);
                        }
                    }
                }
            }

            input.Clear(Selectable.Type.Unit);
            
            foreach(int i in selected) {
                // These entries carry only ids, so their positions are zero.
                input.Add(new Selectable(i));
            }
        }

        #region ISelectorWithRadius implementation
        public float GetRadius() {
            return radius.EvaluateFloat();
        }
        #endregion

        #region IPowerStatUser implementation
        public override void GetPowerStats(CardStatConfigs cardVariables) {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(radiusVariable);
        }
        #endregion
        #region IPowerAreaOfEffect implementation
        public bool IsAOE() {
            return true;
        }
        #endregion
        #region IPowerAuraEffect implementation
        public bool IsAura() {
            return power.hasLoop;
        }
        #endregion
    }

    //Used with UnitsAroundPositions to Comvert a input unit selection to positions of the actual units
    public class UnitsToPositionsSelector : Selector {
        public UnitsToPositionsSelector(fsData data) : base(data) { }

        /// <summary>
        /// Converts Unit entries to Position entries in place, using each unit's transform
        /// position.
        /// </summary>
        public override void Transform(Dictionary<string, object> namedValues, Selection input) {
            for (int i = 0; i < input.Count; i++) {
                Selectable selectable = input[i];
                // A non-Unit entry throws partway through, after earlier entries are already
                // converted and the type is already set to Position.
                if (selectable.type != Selectable.Type.Unit) {
                    throw new System.ArgumentException("UnitsToPositions requires Unit as input type");
                }
                // A key that holds null is removed from the selection instead of being converted.
                Unit unit = logic.units[selectable.unitId];
                // Set inside the loop, so an empty input keeps its old type.
                input.ChangeType(Selectable.Type.Position);
                if (unit != null) {
                    input[i] = new Selectable(unit.transform.position);
                } else {
                    input.RemoveAt(i);
                    // Stepping back keeps the next entry, which shifted into slot i, from being
                    // skipped. Example: [A, B, C] with B null: B is removed at i = 1, i returns to
                    // 0, and the loop's increment revisits index 1, which now holds C.
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Helpers for building temporary tag names and for parsing comma-separated tag lists.
    /// </summary>
    public static class TagTools
    {
        /// <summary>
        /// Builds the tag by appending the given id to a fixed prefix, so different ids give
        /// different tags.
        /// </summary>
        public static string CreateTemporaryTag(string uniquePowerId)
        {
            return "TemporaryMarked" + uniquePowerId;
        }

        /// <summary>
        /// A blank or whitespace-only string returns null, not an empty list, so callers must
        /// handle null; a null argument throws at Trim.
        /// </summary>
        public static List<string> ParseTags(string tagListAsCommaSeparatedString)
        {
            List<string> tags;
            if (tagListAsCommaSeparatedString.Trim().Length == 0)
            {
                tags = null;
            }
            else
            {
                tags = new List<string>();
                // Entries are trimmed and deduplicated, but empty ones are kept: "a, b ,a,,"
                // yields ["a", "b", ""].
                string[] tagList = tagListAsCommaSeparatedString.Split(',');
                foreach (var tag in tagList)
                {
                    if (tags.Contains(tag.Trim()))
                    {
                        continue;
                    }
                    tags.Add(tag.Trim());
                }
            }
            return tags;
        }
    }

}
