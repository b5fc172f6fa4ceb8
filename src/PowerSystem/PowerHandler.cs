/*
 * Runs data-driven powers: each power instance gets an integer id from CreateSimulatedActivePower
 * and an ActivePowerData entry in activePowers, which card plays and the Unit event handlers
 * subscribed in the constructor look up and pass to Activate. Activate merges named values and
 * either queues the power in delayPowers or calls ActivateInstantly, whose ProcessNodes walks the
 * power's nodes: selectors fill a Selection, a failing condition stops the walk, and effect nodes
 * are activated, with lasting ones kept in activeEffects. Tick must be called every frame to
 * advance looping powers, tick lasting effects and fire delayed powers whose time has passed.
 * Entries found for removal while iterating are queued in activePowersToRemove or
 * activeEffectsToRemove and flushed after the loop. SimulateNodes runs the same node list without
 * applying effects, to return the selections a power would make. OnDestroy must be called to undo
 * the static Unit subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// The main powersystem entity. This handles all power instances and updates effects etc.
    /// </summary>
    public class PowerHandler
    {
        /// <summary>
        /// Effects that keep running after activation; ActivateEffect adds only non-one-shot
        /// effects that have at least one target, TickActiveEffects ticks them each frame, and they
        /// leave through activeEffectsToRemove or directly once their target list is empty.
        /// </summary>
        public List<ActiveEffectData> activeEffects = new List<ActiveEffectData>();
        /// <summary>
        /// Entries are created by CreateSimulatedActivePower; the Activate methods index this
        /// dictionary directly, so an id that was never created or was already removed throws
        /// KeyNotFoundException there, and ActivateInstantly removes non-looping entries after
        /// their single run.
        /// </summary>
        public Dictionary<int, ActivePowerData> activePowers = new Dictionary<int, ActivePowerData>();                                  //Stores references to all of the active powers. The key represents the powers ID

        /// <summary>
        /// Static, so it is shared by every handler; it starts as an empty lambda so
        /// ActivateInstantly can invoke it without a null check, and it runs after namedValues are
        /// set but before ActivatePower and the node walk.
        /// </summary>
        public static OnPowerDelegate OnBeforePowerActivationCallbacks = (a) => { };

        /// <summary>
        /// ProcessActiveEffectsRemoveList swaps this list for a new one before deactivating, so
        /// effects queued while deactivating go into the new list and are flushed on the next call.
        /// </summary>
        private List<ActiveEffectData> activeEffectsToRemove = new List<ActiveEffectData>();                                            //Stores effects which should be deactivated
        /// <summary>
        /// Ids are collected here because removing from the Dictionary while a foreach enumerates
        /// it throws InvalidOperationException.
        /// </summary>
        private List<int> activePowersToRemove = new List<int>();                                                                       //Stores active powers which should be deactivated
        /// <summary>
        /// Walked from the end in TickDelayedPowers so that RemoveAt does not shift entries that
        /// are still to be checked.
        /// </summary>
        private List<DelayPowerData> delayPowers = new List<DelayPowerData>();                                                          //Stores information on delayed powers.

        /// <summary>
        /// Starts at 0 and grows by one per CreateSimulatedActivePower; ids are not reused after an
        /// entry is removed.
        /// </summary>
        private int internalPowerIDCounter = 0;                                                                                         //Used to provide unique identifier to each power.

        /// <summary>
        /// Keyed by the packed value built in GetUnitPowerData: the power's hash code shifted into
        /// the upper 32 bits plus the unit id.
        /// </summary>
        private Dictionary<ulong, UnitPowerData> unitPowerData = new Dictionary<ulong, UnitPowerData>();
        /// <summary>
        /// Static, so the count carries on across handler instances; ProcessNodes combines it with
        /// the local team to build each effect's uniqueId.
        /// </summary>
        private static short effectCounter = 0;

        /// <summary>
        /// Snapshot of one pending activation; the delay is evaluated once here, so later changes
        /// to the named values do not move the firing time.
        /// </summary>
        private class DelayPowerData
        {
            public int powerId;
            public float delay;
            public float startTime;
            public Power power;
            public Dictionary<string, object> namedValues;
            public DelayPowerData(int powerId, Power power, Dictionary<string, object> namedValues, float startTime)
            {
                this.powerId = powerId;
                this.power = power;
                this.namedValues = namedValues;
                this.startTime = startTime;

                // The Delay expression receives the named values as constants first, so it may
                // depend on values such as the caster's; the dictionary itself is kept by
                // reference for the later ActivateInstantly call.
                var expression = power.trigger.GetParameter<Expression>("Delay");
                PowerTools.UpdateConstants(expression, namedValues);
                this.delay = expression.EvaluateFloat();
            }
        }

        /// <summary>
        /// Per unit and power statistics used by the MinimumTimeBetweenActivations check in
        /// OnUnitAttacked and by the activation counter in ActivateInstantly.
        /// </summary>
        private class UnitPowerData
        {
            public float lastActivationTime;
            public int activationCounter;

            public UnitPowerData()
            {
                // float.MinValue makes Time.time minus this value huge, so the first minimum-time
                // check for a unit and power always passes.
                lastActivationTime = float.MinValue;
                activationCounter = 0;
            }
        }

        /// <summary>
        /// The Unit events are static, so after construction the handler stays referenced by them
        /// until OnDestroy removes each handler again.
        /// </summary>
        public PowerHandler()
        {
            Unit.OnUnitDiedCallbacks += OnUnitDied;
            Unit.OnUnitAttackedCallbacks += OnUnitAttacked;
            Unit.OnUnitEnteredRadiusCallbacks += OnUnitEnteredRadius;
            Unit.OnUnitLeftRadiusCallbacks += OnUnitLeftRadius;
            Unit.OnUnitSpawnedCallbacks += OnUnitSpawned;
            Unit.OnUnitTargetReachedCallbacks += OnUnitTargetReached;
            Unit.OnUnitTargetOverriddenCallbacks += OnUnitTargetChanged;
            Unit.OnUnitAnimationStartedCallbacks += OnUnitAnimationStarted;
            Unit.OnUnitAnimationTriggerCallbacks += OnUnitAnimationTrigger;
            // A character change runs the same cleanup as a death, dropping powers and effects
            // owned by that unit, but no death powers.
            Unit.OnUnitCharacterChanged += HandlePowersToRemove;
            Unit.OnUnitSwitchTeamCallbacks += OnUnitSwitchTeam;
        }

        /// <summary>
        /// Removes exactly the handlers added in the constructor; each must be listed in both
        /// places or a stale handler keeps firing.
        /// </summary>
        public void OnDestroy()
        {
            Unit.OnUnitDiedCallbacks -= OnUnitDied;
            Unit.OnUnitAttackedCallbacks -= OnUnitAttacked;
            Unit.OnUnitEnteredRadiusCallbacks -= OnUnitEnteredRadius;
            Unit.OnUnitLeftRadiusCallbacks -= OnUnitLeftRadius;
            Unit.OnUnitSpawnedCallbacks -= OnUnitSpawned;
            Unit.OnUnitTargetReachedCallbacks -= OnUnitTargetReached;
            Unit.OnUnitTargetOverriddenCallbacks -= OnUnitTargetChanged;
            Unit.OnUnitAnimationStartedCallbacks -= OnUnitAnimationStarted;
            Unit.OnUnitAnimationTriggerCallbacks -= OnUnitAnimationTrigger;
            Unit.OnUnitCharacterChanged -= HandlePowersToRemove;
            Unit.OnUnitSwitchTeamCallbacks -= OnUnitSwitchTeam;
        }

        /// <summary>
        /// Activates a power with the specified named namedValues.
        /// </summary>
        public void Activate(int powerId, Power power, Dictionary<string, object> namedValues)
        {
            // The entry is marked processed before the enabled check, so a disabled power is still
            // marked and keeps its entry in activePowers.
            ActivePowerData activePower = activePowers[powerId];
            activePower.processed = true;

            if (!power.enabled)
            {
                DebugViewLog.Log("PowerSystem", "Power with trigger" + power.triggerType + " is not enabled yet");
                return;
            }

            // Modifier values overwrite caller-supplied values with the same key, and they are
            // written into the caller's own dictionary rather than a copy.
            if (power.hasPowerModifers)
            {
                foreach (KeyValuePair<string, object> kideal in power.powerModifersNamedValues)
                {
                    namedValues[kideal.Key] = kideal.Value;
                }
            }

            // Delays of 0.001 or less count as none; for example a Delay of 0.0005 activates at
            // once, while 0.5 is queued and fired by TickDelayedPowers.
            if (power.trigger.HasParameter("Delay") && (power.trigger.GetParameter<Expression>("Delay").EvaluateFloat() > 0.001f))
            {
                DebugViewLog.Log("PowerSystem", "Activate Delayed. powerId:" + powerId + " uniqueId: " + power.uniqueId + " time: " + Time.unscaledTime);
                // The start time uses scaled Time.time, which TickDelayedPowers also compares
                // against, so a zero time scale holds the delay.
                delayPowers.Add(new DelayPowerData(powerId, power, namedValues, Time.time));
            }
            else
            {
                ActivateInstantly(powerId, power, namedValues);
            }
        }

        /// <summary>
        /// This is used simulate and propagate effects for unit that has already been spawned
        /// </summary>
        public SimulatedSelections GetSelectionForUnitPower(Unit caster, Power power, Dictionary<string, object> extraNamedValues = null)
        {
            // Caster id, position and team become the base named values that the power's selectors
            // read during simulation.
            Dictionary<string, object> namedValues = new Dictionary<string, object>()
            {
                { NamedValues.CasterId, caster.id }, 
                { NamedValues.CastPosition, caster.position },
                { NamedValues.CastTeam, (int)caster.team }
            };

            // Extra values are written after the base ones, so a key such as the cast position can
            // be overridden by the caller.
            if(extraNamedValues != null)
            {
                //Add extra named values
                foreach (KeyValuePair<string, object> kideal in extraNamedValues)
                {
                    namedValues[kideal.Key] = kideal.Value;
                }
            }

	        // The entry is found through the card's unique id for this power; its namedValues are
	        // replaced and stay on the entry until the next simulation or activation replaces
	        // them.
	        ActivePowerData powerActive = activePowers[caster.card.GetPowerUniqueId(power)];
            powerActive.namedValues = namedValues;
            // Index 0 simulates the whole node list, including nodes after a loop once.
            SimulatedSelections retSel = SimulateNodes(powerActive, 0);

            return retSel;
        }

        /// <summary>
        /// This is used simulate and propagate unit created powers
        /// </summary>
        public SimulatedSelections GetSelectionForChargedPower(Unit caster)
        {
            // Simulates the unit's charged power with only the caster's own values.
            return GetSelectionForUnitPower(caster, caster.chargedPower);
        }

        public SimulatedSelections GetSelectionForSpell(Card card, Power power, Vector3 position, Team team)
        {
            // No caster id is given, so the simulation only has the chosen position and team to
            // work with.
            Dictionary<string, object> namedValues = new Dictionary<string, object>()
            {
                { NamedValues.CastPosition, position },
                { NamedValues.CastTeam, (int)team }
            };

            ActivePowerData powerActive = activePowers[card.GetPowerUniqueId(power)];
            powerActive.namedValues = namedValues;
            SimulatedSelections retSel = SimulateNodes(powerActive, 0);
            return retSel;
        }

        public SimulatedSelections GetSelectionForUnitPowerBeforeSpawning(Card card, Power power, Vector3 position, Team team)
        {
            // Builds the same values as GetSelectionForSpell, for a unit power whose caster does
            // not exist yet.
            Dictionary<string, object> namedValues = new Dictionary<string, object>()
            {
                { NamedValues.CastPosition, position },
                { NamedValues.CastTeam, (int)team }
            };

            ActivePowerData powerActive = activePowers[card.GetPowerUniqueId(power)];
            powerActive.namedValues = namedValues;
            SimulatedSelections retSel = SimulateNodes(powerActive, 0);
            return retSel;
        }

        private SimulatedSelections SimulateNodes(ActivePowerData powerActive, int startIndex)
        {
            // Walks the nodes like ProcessNodes but applies no effects, recording for each effect
            // node a copy of the selection at that point together with radius, area and aura
            // flags.
            SimulatedSelections simulatedSelections = new SimulatedSelections();
            // Starts Neutral so that the first non-neutral effect impact can take over below.
            simulatedSelections.generalImpact = Effect.Impact.Neutral;
            simulatedSelections.selections = new List<SimulatedSelections.SimulatedSelection>();

            Power power = powerActive.power;
            Dictionary<string, object> namedValues = powerActive.namedValues;

            // Modifiers are written into the entry's own dictionary, so they remain there after
            // simulation.
            if (power.hasPowerModifers)
            {
                foreach (KeyValuePair<string, object> kideal in power.powerModifersNamedValues)
                {
                    namedValues[kideal.Key] = kideal.Value;
                }
            }

            // One selection is created at the first selector and reused, so each later selector
            // transforms the result of the ones before it.
            Selection tempSelection = null;
            float radius = 0;
            bool selectsEverything = false;
            bool isAOE = false;
            bool isAura = false;
            for (int nodeIndex = startIndex; nodeIndex < power.nodes.Count; ++nodeIndex)
            {
                Node node = power.nodes[nodeIndex];

                if (node is Selector)
                {
                    if (tempSelection == null)
                        tempSelection = new Selection();

                    Selector selector = node as Selector;
                    selector.Transform(namedValues, tempSelection);

                    if (node is ISelectorWithRadius)
                    {
                        radius = (node as ISelectorWithRadius).GetRadius();
                        // A radius of 20 or more counts as selecting everything: a selector with
                        // radius 25 sets the flag and a later one with radius 12 clears it again.
                        selectsEverything = radius >= 20f;
                    }

                    if (node is AllUnitsSelector)
                    {
                        // An AllUnitsSelector always counts as selecting everything, whatever
                        // radius came before.
                        selectsEverything = true;
                    }

                    if (node is IPowerAreaOfEffect)
                    {
                        isAOE = (node as IPowerAreaOfEffect).IsAOE();
                    }

                    // Once a node reports an aura the flag stays set for the rest of the walk.
                    if (!isAura && node is IPowerAuraEffect)
                    {
                        isAura = (node as IPowerAuraEffect).IsAura();
                    }
                }
                else if (node is EffectNode)
                {
                    // Effect nodes met before any selector are skipped, since there is no
                    // selection to record yet.
                    if (tempSelection != null)
                    {
                        ActiveEffectData activeEffectData = powerActive.GetActiveEffectData(node);
                        // An effect that carries its own radius replaces the radius and everything
                        // flag taken from the selectors.
                        if (activeEffectData.effect is ISelectorWithRadius)
                        {
                            radius = (activeEffectData.effect as ISelectorWithRadius).GetRadius();
                            selectsEverything = radius >= 20f;
                        }

                        if (!isAura && activeEffectData.effect is IPowerAuraEffect)
                        {
                            isAura = (activeEffectData.effect as IPowerAuraEffect).IsAura();
                        }

                        SimulatedSelections.SimulatedSelection ss = new SimulatedSelections.SimulatedSelection();
                        ss.impact = activeEffectData.effect.impactForAI;
                        ss.effectForSelection = activeEffectData.effect;
                        ss.nodeForSelection = node;
                        // The selection is copied so that later selectors do not change what is
                        // recorded for this effect.
                        ss.selection = new Selection(tempSelection);
                        // The result keeps the largest radius seen over all effects.
                        simulatedSelections.radius = radius > simulatedSelections.radius ? radius : simulatedSelections.radius;
                        simulatedSelections.selectsEverything = selectsEverything;
                        simulatedSelections.isAOE = isAOE;
                        simulatedSelections.isAura = isAura;

                        // The first non-neutral impact is taken, but any effect with a positive
                        // radius overrides it; an effect with impact A and no radius, then one
                        // with impact B and radius 5, leaves B.
                        if ((simulatedSelections.generalImpact == Effect.Impact.Neutral && ss.impact != Effect.Impact.Neutral) || radius > 0)
                            simulatedSelections.generalImpact = ss.impact;

                        simulatedSelections.selections.Add(ss);
                        // Radius is reset so the next effect only counts a radius set after this
                        // one; selectsEverything is not reset.
                        radius = 0;
                    }
                }
                else if (node is Loop)
                {
                    // The loop node itself is skipped, so the simulation covers the nodes after it
                    // once.
                    continue;
                }
                else if (node is CreateNamedValueEffect)
                {
                    (node as CreateNamedValueEffect).Activate(namedValues, tempSelection);
                    //create new temp selection

                    if (tempSelection != null)
                    {
                        // Records a neutral entry with no effect; ProcessNodes reads it back with
                        // GetSimulatedSelectionForEffect(null) when the entry does not request a
                        // new selection.
                        SimulatedSelections.SimulatedSelection ss = new SimulatedSelections.SimulatedSelection();
                        ss.impact = Effect.Impact.Neutral;
                        ss.nodeForSelection = node;
                        ss.selection = new Selection(tempSelection);
                        // Recording a named-value step clears the everything flag set by earlier
                        // selectors.
                        simulatedSelections.selectsEverything = false;
                        simulatedSelections.selections.Add(ss);
                    }
                }
            }

            return simulatedSelections;
        }

        private void ActivateInstantly(int powerId, Power power, Dictionary<string, object> namedValues)
        {
            // Global expression constants are cleared before each activation so values from the
            // previous power do not carry over.
            Expression.ClearGlobalConstants();

            int activationCounter = 0;

            // Only activations with a caster id advance the per-unit counter; without a caster,
            // such as a spell with no unit, ActivationCounter is 0.
            if (namedValues.ContainsKey(NamedValues.CasterId))
            {
                int casterId = (int)namedValues[NamedValues.CasterId];
                UnitPowerData unitPowerData = this.GetUnitPowerData(casterId, power);
                unitPowerData.lastActivationTime = Time.time;
                unitPowerData.activationCounter++;
                activationCounter = unitPowerData.activationCounter;

                Unit unit = BattleField.Instance.handler.Logic.GetAnyCharacter(casterId);
            }

            // The counter is exposed to the node expressions; for example the third activation of
            // a power by one unit sees 3.
            namedValues[NamedValues.ActivationCounter] = activationCounter;

            //Generate random
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
            // The int overload of Range excludes the upper bound, so the value is between 0 and
            // 999.
            namedValues[NamedValues.PowerRandomUniqueId] = UnityEngine.Random.Range(0, 1000);

	        ActivePowerData powerActive;
            // The entry can be gone by the time a delayed power fires, for example when
            // HandlePowersToRemove dropped it after the caster died during the delay; that case
            // only logs an error.
            if (activePowers.TryGetValue(powerId, out powerActive))
            {
                DebugViewLog.Log("PowerSystem", "Power activated instantly", powerActive.id, powerActive.power.uniqueId);
                // The entry takes the final dictionary, which ProcessNodes, every effect of this
                // pass and later loop iterations all share.
                powerActive.namedValues = namedValues;

                //OnBeforePowerActivationCallbacks
                OnBeforePowerActivationCallbacks(powerActive);

                powerActive.ActivatePower();

                // Each activation starts from an empty selection for the selectors to fill.
                ProcessNodes(powerActive, 0, new Selection());

                // Looping powers keep their entry so TickActivePowers can run further iterations
                // until an end trigger removes it.
                if (!power.hasLoop)
                    activePowers.Remove(powerId);
            }
            else
            {
                Debug.LogError(powerId + " is missing " + power.uniqueId);
            }
        }

        public void Activate(int powerId, Power power, Unit caster, Dictionary<string, object> additionalNamedValues = null)
        {
            // Caster id and team are set first, so additional values with the same keys override
            // them.
            Dictionary<string, object> namedValues = new Dictionary<string, object>() 
            { 
                { NamedValues.CasterId, caster.id },
                { NamedValues.CastTeam, (int)caster.team }
            };

            if(additionalNamedValues != null)
            {
                //Add additional named values
                foreach (KeyValuePair<string, object> kideal in additionalNamedValues)
                {
                    namedValues[kideal.Key] = kideal.Value;
                }
            }
            
            // The dictionary passed on is this new one, so the caller's additional values are not
            // changed by modifiers or later steps.
            Activate(powerId, power, namedValues);
        }

        private void ProcessNodes(ActivePowerData powerActive, int startIndex, Selection selection)
        {
            // Applies a power for real: selectors fill the selection, conditions may stop the
            // walk, and effect nodes are activated against either the current selection or the
            // selection stored by simulation.
            DebugViewLog.Log("PowerSystem", "ProcessNodes id" + powerActive.id + " uniqueId " + powerActive.power.uniqueId + " activationTime " +powerActive.activationTime);
            Power power = powerActive.power;
            Dictionary<string, object> namedValues = powerActive.namedValues;
            // Stored battle values are copied into the named values on every pass, overwriting
            // keys of the same name.
            foreach (KeyValuePair<string, int> kideal in BattleField.Instance.handler.battleGameplayStoredData.GetStoredValues())
            {
                namedValues[kideal.Key] = kideal.Value;
            }

            for (int nodeIndex = startIndex; nodeIndex < power.nodes.Count; ++nodeIndex)
            {
                Node node = power.nodes[nodeIndex];
                if (!(node is EffectNode))
                    DebugViewLog.Log("PowerSystem", "PocessNode "+ node.GetType().Name);

                if (node is Selector)
                {
                    // When the entry does not request a new selection, selectors are skipped and
                    // effects use the selections stored in its simulatedSelection.
                    if (powerActive.requestNewSelection)
                    {
                        Selector selector = node as Selector;
                        selector.Transform(namedValues, selection);
                    }
                }
                else if (node is ConditionEffect)
                {
                    // A false condition ends the walk for this pass; in a loop iteration it only
                    // stops that iteration.
                    if (!(node as ConditionEffect).Evaluate(namedValues, selection))
                        break;
                }
                else if (node is EffectNode)
                {
                    ActiveEffectData data = powerActive.GetActiveEffectData(node);
                    Effect effect = data.effect;

                    // The effect data shares the power's dictionary, so changes made by one node
                    // are visible to the others.
                    data.namedValues = namedValues;

                    // The low bit comes from the local team (1 when its value is 0, otherwise 0)
                    // and the rest from the counter: with counter 5 the id is 11 or 10, so the two
                    // sides produce ids of different parity.
                    data.uniqueId = (short)(((int)BattleField.Instance.handler.Logic.LocalTeam == 0 ? 1 : 0) + 2 * effectCounter);
                    effectCounter++;

                    // Non-neutral effects are given at least one default EndTrigger; the effect
                    // object belongs to the power, so this change stays for later activations.
                    if (effect.impact != Effect.Impact.Neutral)
                    {
                        if (effect.endTriggers != null)
                        {
                            if (effect.endTriggers.Count == 0)
                                effect.endTriggers.Add(new EndTrigger());
                        }
                        else
                        {
                            effect.endTriggers = new List<EndTrigger>() 
                                {
                                    new EndTrigger()
                                };
                        }
                    }

                    // One-shot effects get the working selection itself, while lasting effects get
                    // a copy so later selectors cannot change their targets.
                    if (powerActive.requestNewSelection)
                        data.targets = effect.isOneShot ? selection : new Selection(selection);
                    else
                    {
                        Selection storedSelection = powerActive.simulatedSelection.GetSimulatedSelectionForEffect(effect);
                        data.targets = effect.isOneShot ? storedSelection : new Selection(storedSelection);
                    }
                    DebugViewLog.Log("PowerSystem", "EffectNode " + effect.GetType().Name + " targets " + data.targets);

                    // Activation happens inside the walk, so a later condition cannot undo effects
                    // that came before it.
                    ActivateEffectInternal(data);
                }
                else if (node is Loop)
                {
                    // A loop node is only reached with startIndex 0; iterations start after the
                    // loop node, so reaching another Loop there throws.
                    if (startIndex > 0)
                        throw new ArgumentException("Only one loop per power is allowed.");

                    // The first pass counts as iteration 1, and the selection at the loop is saved
                    // so each later iteration can restart from it.
                    powerActive.loopIterationCounter = 1;
                    powerActive.selectionBeforeLoop = new Selection(selection);
                }
                else if (node is CreateNamedValueEffect)
                {
                    // Without a new selection, the named-value step gets the selection that
                    // simulation stored for it.
                    if (!powerActive.requestNewSelection)
                    {
                        selection = powerActive.simulatedSelection.GetSimulatedSelectionForEffect(null);
                    }
                    
                    (node as CreateNamedValueEffect).Activate(namedValues, selection);
                }
            }
        }

        private void ActivateEffectInternal(ActiveEffectData data)
        {
            // The effect is activated before being registered, and ActivateEffect then decides
            // from its one-shot flag and targets whether it is kept.
            Effect effect = data.effect;
            effect.Activate(data);
            this.ActivateEffect(data);
        }

        public void Tick(float delta)
        {
            // Loops run first, then lasting effects, then delayed powers; a delayed power that
            // fires now has its effects ticked from the next frame on.
            TickActivePowers(delta);
            TickActiveEffects(delta);
            TickDelayedPowers(delta);
        }

        private void TickActivePowers(float delta)
        {
            foreach (KeyValuePair<int, ActivePowerData> powerPair in activePowers)
            {
                ActivePowerData powerData = powerPair.Value;
                // Only activated looping powers are advanced; other entries wait for activation or
                // removal.
                if (!powerData.activated || !powerData.power.hasLoop)
                    continue;

                Loop loop = powerData.power.loopNode;
                int loopNodeIndex = powerData.power.loopNodeIndex;

                // The loop node decides from the entry and the frame delta whether an iteration
                // runs this frame.
                bool triggerLoopEffects = loop.ShouldActivateEffects(powerData, delta);

                bool loopEnded = false;

                if (triggerLoopEffects)
                {
                    // The counter grows before end triggers are checked: with Iterations 3 the
                    // first pass is 1, later iterations make it 2 and then 3, which ends the loop
                    // after three runs in total.
                    ++powerData.loopIterationCounter;

                    if (loop.endTriggers != null && loop.endTriggers.Count > 0)
                    {
                        for (int i = 0; i < loop.endTriggers.Count; ++i)
                        {
                            LoopEndTriggerType type = loop.endTriggers[i].type;

                            switch (type)
                            {
                                case LoopEndTriggerType.IterationCountReached:
                                    // The iteration that reaches the count still runs its nodes
                                    // below before the entry is removed.
                                    if (powerData.loopIterationCounter >= loop.endTriggers[i].GetParameter<Expression>("Iterations").EvaluateInt())
                                        loopEnded = true;

                                    break;
                            }
                        }
                    }

                    // Nodes after the loop run on a copy of the saved selection, so each iteration
                    // starts from the same targets.
                    this.ProcessNodes(powerData, loopNodeIndex + 1, new Selection(powerData.selectionBeforeLoop));
                }

                // Removal is deferred because the dictionary is being enumerated.
                if (loopEnded)
                    activePowersToRemove.Add(powerData.id);
            }

            this.ProcessActivePowerRemoveList();
        }

        private void TickActiveEffects(float delta)
        {
            for (int index = 0; index < activeEffects.Count; ++index)
            {
                ActiveEffectData data = activeEffects[index];
                // An effect's Tick returns true when it is finished; removal waits until all
                // effects have ticked.
                bool toBeRemoved = data.effect.Tick(delta);
                if (toBeRemoved)
                    activeEffectsToRemove.Add(data);
            }

            // Finished effects are removed and then deactivated with Deactivate(true).
            ProcessActiveEffectsRemoveList();
        }

        private void TickDelayedPowers(float deltaTime)
        {
            // Handle delayed powers
            if(delayPowers.Count > 0)
            {
                // Iterating from the end keeps indices valid after RemoveAt.
                for (int i = delayPowers.Count - 1; i >= 0; --i)
                {
                    float t = Time.time - delayPowers[i].startTime;
                    // Strictly greater: a 1.5 second delay started at time 10 first fires on the
                    // first frame after time 11.5.
                    if (t > delayPowers[i].delay)
                    {
                        this.ActivateInstantly(delayPowers[i].powerId, delayPowers[i].power, delayPowers[i].namedValues);
                        delayPowers.RemoveAt(i);
                    }
                }
            }
        }

        private void ProcessActivePowerRemoveList()
        {
            for (int i = 0; i < activePowersToRemove.Count; ++i)
            {
                // Dictionary.Remove only returns false for an id that is already gone, so
                // duplicate ids in the list are harmless.
                activePowers.Remove(activePowersToRemove[i]);
            }
            activePowersToRemove.Clear();
        }

        private void ProcessActiveEffectsRemoveList()
        {
            // Returns early so the list is only swapped when there is something to remove.
            if (activeEffectsToRemove.Count == 0)
                return;

            // The list is swapped before deactivating, so effects queued during Deactivate calls
            // go to the new list instead of changing the one being iterated.
            List<ActiveEffectData> tempArray = activeEffectsToRemove;
            activeEffectsToRemove = new List<ActiveEffectData>();

            for (int i = 0; i < tempArray.Count; ++i)
            {
                activeEffects.Remove(tempArray[i]);
                tempArray[i].effect.Deactivate(true);
            }

            tempArray.Clear();
        }

        #region UNIT CALLBACKS

        /// <summary>
        /// Callback for when unit attacked another unit. Drives powers with trigger type attacked.
        /// </summary>
        /// <param name="sourceUnit">The unit that attacked.</param>
        /// <param name="targetUnit">The unit that was attacked.</param>
        public void OnUnitAttacked(Unit sourceUnit, Unit targetUnit, int damage)
        {
            // Update active effects affected by this event
            UpdateCasterAttackedEndTrigger(sourceUnit);

            // Attack end triggers are updated first, even when one of the units is null.
            if (sourceUnit != null && targetUnit != null)
            {
                List<Power> powers = sourceUnit.GetAllPowersWithTriggerType(TriggerType.Attacked);
                if (powers != null && powers.Count > 0)
                {
                    // One dictionary serves all matching powers; the Activate overload copies it
                    // into a new one, so powers do not see each other's changes.
                    Dictionary<string, object> namedValues = new Dictionary<string, object>()
                    {
                        { NamedValues.TriggerTargetId, targetUnit.id }, 
                        { NamedValues.DamageDone, damage },
                        { NamedValues.CasterId, sourceUnit.id },
                        { NamedValues.CastTeam, (int)sourceUnit.team}
                    };
                    //multiple powers could be registered
                    foreach (var power in powers)
                    {
                        //check minimum time between
                        if (power.trigger.HasParameter("MinimumTimeBetweenActivations"))
                        {
                            // Time since this unit last activated this power; never activated
                            // gives a huge value that always passes.
                            float deltaTime = Time.time - this.GetUnitPowerData(sourceUnit.id, power).lastActivationTime;
                            Expression exp = power.trigger.GetParameter<Expression>("MinimumTimeBetweenActivations");
                            PowerTools.UpdateConstants(exp, namedValues);
                            // With a minimum of 2, a last activation at 10 and the time now 11.2,
                            // the gap of 1.2 is too short and the power is skipped.
                            float minTime = exp.EvaluateFloat();
                            if (deltaTime < minTime)
                                continue;
                        }

                        if (power.trigger.HasParameter("WeaponId"))
                        {
                            // The power only fires while the unit's active hero weapon has the
                            // given id; a unit with no weapon gets -1 and is always skipped.
                            int id = power.trigger.GetParameter<int>("WeaponId");
                            int currentWeaponId = sourceUnit.GetProperty<Weapon>(Unit.Property.ActiveHeroWeapon) == null ? -1 : sourceUnit.GetProperty<Weapon>(Unit.Property.ActiveHeroWeapon).id;
                            if (id != currentWeaponId || currentWeaponId == -1)
                                continue;
                        }

                        if (power.trigger.HasParameter("AttackCounter"))
                        {
                            var exp = power.trigger.GetParameter<Expression>("AttackCounter");
                            PowerTools.UpdateConstants(exp, namedValues);
                            // The AttackCounter expression must evaluate true with the attack's
                            // named values for the power to fire.
                            if (!exp.EvaluateBool())
                                continue;
                        }

                        Activate(sourceUnit.card.GetPowerUniqueId(power), power, sourceUnit, namedValues);
                    }
                }
            }  
        }

        private UnitPowerData GetUnitPowerData(int unitId, Power power)
        {
            // The hash fills the upper 32 bits and the unit id the lower ones; for a hash of 7 and
            // unit 3 the key is (7 << 32) + 3.
            ulong unitPowerId = (ulong) power.GetHashCode();
            unitPowerId <<= 32;
            unitPowerId += (ulong)unitId;

            UnitPowerData data = null;
            this.unitPowerData.TryGetValue(unitPowerId, out data);
            // Data is created on first lookup, so this never returns null.
            if (data == null)
            {
                this.unitPowerData.Add(unitPowerId, new UnitPowerData());
                data = this.unitPowerData[unitPowerId];
            }
            

            return data;
        }

        private void OnUnitDied(Unit unit)
        {
            // Powers and effects of the dead unit are removed before its own death powers are
            // activated.
            this.HandlePowersToRemove(unit);
            this.HandleUnitDeathPowers(unit);
        }

        private void HandlePowersToRemove(Unit unit)
        {
            foreach (KeyValuePair<int, ActivePowerData> powerPair in activePowers)
            {
                bool toBeRemoved = false;
                ActivePowerData power = powerPair.Value;

                // An activated looping power only ends on death if its loop has a CasterDied end
                // trigger and the caster id matches.
                if (power.power.hasLoop && power.activated)
                {
                    Loop loop = power.power.loopNode;
                    if (loop.endTriggers != null)
                    {
                        for (int i = 0; i < loop.endTriggers.Count; ++i)
                        {
                            if (loop.endTriggers[i].type != LoopEndTriggerType.CasterDied)
                                continue;

                            if (power.namedValues.ContainsKey(NamedValues.CasterId))
                            {
                                int casterId = NamedValues.GetNamedValueValue<int>(power.namedValues, NamedValues.CasterId);
                                if (casterId == unit.id)
                                {
                                    toBeRemoved = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (toBeRemoved)
                        activePowersToRemove.Add(power.id);
                }
                else
                {
                    // Entries that are not active loops, including powers waiting in the delay
                    // queue, are removed whenever their caster id matches the unit.
                    int casterId = NamedValues.GetNamedValueValue<int>(power.namedValues, NamedValues.CasterId);
                    if (casterId == unit.id)
                    {
                        activePowersToRemove.Add(power.id);
                    }
                }
            }

            // Power removals are flushed before the effect pass below.
            this.ProcessActivePowerRemoveList();

            for (int effectIndex = 0; effectIndex < activeEffects.Count; ++effectIndex)
            {
                ActiveEffectData activeEffect = activeEffects[effectIndex];
                Effect effect = activeEffect.effect;
                bool toBeRemoved = false;

                for (int i = 0; effect.endTriggers != null && i < effect.endTriggers.Count; ++i)
                {
                    EndTrigger trigger = effect.endTriggers[i];
                    // CasterDied ends the effect when the unit was the caster that started it.
                    if (trigger.type == EndTriggerType.CasterDied)
                    {
                        if (activeEffect.namedValues.ContainsKey(NamedValues.CasterId))
                        {
                            int casterId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, NamedValues.CasterId);
                            if (casterId == unit.id)
                            {
                                toBeRemoved = true;
                                break;
                            }
                        }
                    }
                    else if (trigger.type == EndTriggerType.UnitDied)
                    {
                        // The UnitId parameter is the name of a named value holding a unit id, not
                        // an id itself.
                        if (trigger.HasParameter("UnitId"))
                        {
                            string idStr = trigger.GetParameter<string>("UnitId");
                            int targetUnitId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, idStr);

                            if (targetUnitId == unit.id)
                                toBeRemoved = true;
                        }
                    }
                    else if (trigger.type == EndTriggerType.AllSelectedUnitsDied)
                    {
                        // The effect ends unless some target is still found and alive; an effect
                        // with no targets always ends.
                        toBeRemoved = true;
                        foreach (Selectable selected in activeEffect.targets)
                        {
                            Unit unitTarget = BattleField.Instance.handler.Logic.GetCharacter(selected.unitId);
                            if (unitTarget != null && unitTarget.alive)
                            {
                                toBeRemoved = false;
                                break;
                            }
                        }
                    }
                }

                // Effects are queued and removed after the scan so the list indices stay valid.
                if (toBeRemoved)
                    activeEffectsToRemove.Add(activeEffect);
            }

            this.ProcessActiveEffectsRemoveList();
        }

        private void HandleUnitDeathPowers(Unit unit)
        {
            // Death powers only fire here when the unit's data has no animation with the
            // DeathPower trigger.
            if (unit != null && unit.GetPowerWithTriggerType(TriggerType.Death) != null &&!unit.data.ContainsAnimationWithTrigger("DeathPower"))
            {
                unit.handler.ActivateDeathPower(false);
            }
        }

        public void OnUnitEnteredRadius(Unit sourceUnit, Unit targetUnit, float radius)
        {
            if (sourceUnit != null && targetUnit != null)
            {
                // The radius argument is not compared here, so every EnteredRadius power of the
                // unit fires.
                List<Power> powers = sourceUnit.GetAllPowersWithTriggerType(TriggerType.EnteredRadius);
                if (powers != null && powers.Count > 0)
                {
                    // Only the target id is set here; the Activate overload adds the caster id and
                    // team.
                    Dictionary<string, object> namedValues = new Dictionary<string, object>()
                    {
                        { NamedValues.TriggerTargetId, targetUnit.id }
                    };

                    foreach (var power in powers)
                    {
                        Activate(sourceUnit.card.GetPowerUniqueId(power), power, sourceUnit, namedValues);
                    }
                }
            }
        }

        public void OnUnitLeftRadius(Unit sourceUnit, Unit targetUnit, float radius)
        {
            if (sourceUnit != null && targetUnit != null)
            {
                for (int effectIndex = 0; effectIndex < activeEffects.Count; ++effectIndex)
                {
                    ActiveEffectData activeEffect = activeEffects[effectIndex];
                    List<EndTrigger> endTriggers = activeEffect.effect.endTriggers;
                    // Only the first LeftRadius end trigger of each effect is considered.
                    EndTrigger trigger = endTriggers.Find(t => t.type == EndTriggerType.LeftRadius);
                    if (trigger != null)
                    {
                        float r = trigger.GetParameter<Expression>("Radius").EvaluateFloat();
                        // The trigger radius is compared with a small tolerance because both
                        // values are floats.
                        if (Mathf.Abs(r - radius) < 0.0001f)
                        {
                            // The leaving unit is looked up among the effect's targets through a
                            // Selectable built from its id.
                            Selectable target = new Selectable(targetUnit.id);
                            if (activeEffect.targets.Contains(target))
                            {
                                activeEffect.effect.Deactivate(target);

                                if (activeEffect.targets.Count == 0)
                                {
                                    // The effect is removed directly instead of being queued, and
                                    // the index steps back so the next effect is not skipped.
                                    activeEffects.RemoveAt(effectIndex);
                                    --effectIndex; //take index back one so that we won't miss an entity
                                }
                            }
                        }
                    }
                }
            }
        }

        public void OnUnitTargetReached(Unit sourceUnit, Unit targetUnit)
        {
            if (sourceUnit != null && targetUnit != null)
            {
                // Effects ending on this target are removed before the unit's TargetReached powers
                // fire.
                this.UpdateTargetEffects(EndTriggerType.TargetReached, sourceUnit, targetUnit);
                this.ActivateTargetReachedTrigger(sourceUnit, targetUnit);
            }
        }

        private void OnUnitTargetChanged(Unit sourceUnit, Unit targetUnit)
        {
            if (sourceUnit != null && targetUnit != null)
            {
                // A change of target only ends effects; no powers are triggered.
                this.UpdateTargetEffects(EndTriggerType.TargetChanged, sourceUnit, targetUnit);
            }
        }

        private void OnUnitAnimationStarted(Unit sourceUnit, string animationName)
        {
            if (sourceUnit != null)
            {
                List<Power> powers = sourceUnit.GetAllPowersWithTriggerType(TriggerType.AnimationStarted);
                if (powers != null && powers.Count > 0)
                {
                    foreach (var power in powers)
                    {
                        // The animation name must match exactly; no extra named values are passed.
                        if (power.trigger.GetParameter<string>("AnimationName") == animationName)
                            Activate(sourceUnit.card.GetPowerUniqueId(power) , power, sourceUnit);
                    }
                }
            }
        }

        private void OnUnitAnimationTrigger(Unit sourceUnit, string animationName, string triggerName)
        {
            if (sourceUnit != null)
            {
                List<Power> powers = sourceUnit.GetAllPowersWithTriggerType(TriggerType.AnimationTrigger);
                if (powers != null && powers.Count > 0)
                {
                    foreach (var power in powers)
                    {
                        // Both the animation name and the trigger name must match.
                        if (power.trigger.GetParameter<string>("AnimationName") == animationName &&
                            power.trigger.GetParameter<string>("AnimationTrigger") == triggerName)
                            Activate(sourceUnit.card.GetPowerUniqueId(power), power, sourceUnit);
                    }
                }
            }
        }

        private void UpdateTargetEffects(EndTriggerType endTriggerType, Unit sourceUnit, Unit targetUnit)
        {
            for (int effectIndex = 0; effectIndex < activeEffects.Count; ++effectIndex)
            {
                ActiveEffectData activeEffect = activeEffects[effectIndex];
                Effect effect = activeEffect.effect;
                bool toBeRemoved = false;

                for (int i = 0; i < effect.endTriggers.Count; ++i)
                {
                    EndTrigger trigger = effect.endTriggers[i];
                    if (trigger.type == endTriggerType)
                    {
                        // TargetUnitId and SelectedUnitId name named values; a missing one reads
                        // as -1.
                        string idStr = trigger.GetParameter<string>("TargetUnitId");
                        int targetId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, idStr, -1);

                        idStr = trigger.GetParameter<string>("SelectedUnitId");
                        int selectedId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, idStr, -1);

                        // The effect ends only when its stored selected unit is the source and its
                        // stored target is the given target.
                        if (selectedId == sourceUnit.id && targetUnit.id == targetId)
                        {
                            toBeRemoved = true;
                        }
                    }
                }

                if (toBeRemoved)
                    activeEffectsToRemove.Add(activeEffect);
            }

            this.ProcessActiveEffectsRemoveList();
        }

        private void UpdateCasterAttackedEndTrigger(Unit sourceUnit)
        {
            if (sourceUnit != null)
            {
                for (int effectIndex = 0; effectIndex < activeEffects.Count; ++effectIndex)
                {
                    ActiveEffectData activeEffect = activeEffects[effectIndex];
                    Effect effect = activeEffect.effect;
                    bool toBeRemoved = false;

                    for (int i = 0; i < effect.endTriggers.Count; ++i)
                    {
                        EndTrigger trigger = effect.endTriggers[i];
                        if (trigger.type == EndTriggerType.CasterAttacked)
                        {
                            int casterId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, NamedValues.CasterId);
                            if(casterId == sourceUnit.id)
                            {
                                // The counter value saved for this effect is stored under
                                // AttackCounter plus the effect's uniqueId and must already be in
                                // its named values.
                                string attackCounterName = NamedValues.AttackCounter + effect.uniqueId;
                                var exp = trigger.GetParameter<Expression>("Amount");
                                PowerTools.UpdateConstants(exp, activeEffect.namedValues);
                                int amount = exp.EvaluateInt();
                                int casterCounter = sourceUnit.GetPropertyValue<int>(Unit.Property.AttackCounter);
                                // Attacks made since the effect stored its counter: stored 4,
                                // caster counter 7 and Amount 3 give 3 >= 3, so the effect ends.
                                int deltaCounter = casterCounter - (int)activeEffect.namedValues[attackCounterName];
                                if (deltaCounter >= amount)
                                {
                                    // The stored counter is removed together with the effect.
                                    activeEffect.namedValues.Remove(attackCounterName);
                                    toBeRemoved = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (toBeRemoved)
                        activeEffectsToRemove.Add(activeEffect);
                }

                this.ProcessActiveEffectsRemoveList();
            }
        }

        private void ActivateTargetReachedTrigger(Unit sourceUnit, Unit targetUnit)
        {
            if (sourceUnit != null && targetUnit != null)
            {
                List<Power> powers = sourceUnit.GetAllPowersWithTriggerType(TriggerType.TargetReached);
                if (powers != null && powers.Count > 0)
                {
                    // The Activate overload adds caster id and team to this target id.
                    Dictionary<string, object> namedValues = new Dictionary<string, object>()
                    {
                        { NamedValues.TriggerTargetId, targetUnit.id }
                    };

                    foreach (var power in powers)
                    {
                        Activate(sourceUnit.card.GetPowerUniqueId(power), power, sourceUnit, namedValues);
                    }
                }
            }
        }

        public void OnUnitSpawned(Unit unit, Unit parent)
        {
            // Units without a parent trigger nothing.
            if (parent == null)
                return;

            List<Power> powers = parent.GetAllPowersWithTriggerType(TriggerType.ChildSpawned);
            foreach (Power power in powers)
            {
                // Each ChildSpawned power gets its own dictionary carrying the spawned unit's id.
                Dictionary<string, object> namedValues = new Dictionary<string, object>()
                {
                    { NamedValues.LastSpawned, unit.id }
                };

                Activate(parent.card.GetPowerUniqueId(power), power, parent, namedValues);
            }
        }
        #endregion UNIT CALLBACKS

        public void OnUnitSwitchTeam(Unit unit)
        {
            // Effects cast by a unit that switched team are deactivated, re-simulated with the new
            // team and activated again.
            for (int effectIndex = 0; effectIndex < activeEffects.Count; ++effectIndex)
            {
                ActiveEffectData activeEffect = activeEffects[effectIndex];
                
                // Effects without end triggers are left unchanged.
                if (activeEffect.effect.endTriggers.Count <= 0)
                    continue;

                if (activeEffect.namedValues.ContainsKey(NamedValues.CasterId))
                {
                    int casterId = NamedValues.GetNamedValueValue<int>(activeEffect.namedValues, NamedValues.CasterId);
                    if (casterId == unit.id)
                    {
                        // Deactivate(false) here, unlike the flush, which calls Deactivate(true).
                        activeEffect.effect.Deactivate(false);

                        // The effect's owning power is looked up by the unit card's id for it, and
                        // may be missing.
                        ActivePowerData pwrData = GetActivePowerData(unit.card.GetPowerUniqueId(activeEffect.effect.owner.power));
                        if(pwrData != null)
                        {
                            // Entries never activated have no named values, so caster values are
                            // built here.
                            if(pwrData.namedValues == null)
                            {
                                Dictionary<string, object> namedValues = new Dictionary<string, object>()
                                {
                                    { NamedValues.CasterId, unit.id },
                                    { NamedValues.CastPosition, unit.position },
                                    { NamedValues.CastTeam, (int)unit.team }
                                };
                                pwrData.namedValues = namedValues;
                            }
                            else
                            {
                                //Update team. 
                                pwrData.namedValues[NamedValues.CastTeam] = (int)unit.team;
                            }
                                
                            // A fresh simulation finds targets for the new team and is stored on
                            // the entry.
                            pwrData.simulatedSelection = SimulateNodes(pwrData, 0);
                            Selection storedSelection = pwrData.simulatedSelection.GetSimulatedSelectionForEffect(activeEffect.effect);
                            activeEffect.targets = activeEffect.effect.isOneShot ? storedSelection : new Selection(storedSelection);
                        }

                        // Runs even when no power entry was found, reactivating the effect with
                        // its old targets.
                        activeEffect.effect.Activate(activeEffect);
                    }
                }
            }
        }

        public void ActivateEffect(ActiveEffectData data)
        {
            // One-shot effects and effects without targets are not tracked for ticking or end
            // triggers.
            if (!data.effect.isOneShot && data.targets.Count > 0)
                activeEffects.Add(data);
        }

        public void DeactivateEffects(ActiveEffectData.DeactivateEffectData[] data)
        {
            for (int i = 0; i < data.Length; ++i)
            {
                ActiveEffectData.DeactivateEffectData deactivateData = data[i];
                Unit unit = BattleField.Instance.handler.Logic.GetCharacter(deactivateData.unitId);
                // Entries whose unit can no longer be found are skipped.
                if (unit == null)
                    continue;

                // Effects are matched by the uniqueId assigned in ProcessNodes; the first match is
                // used.
                ActiveEffectData activeEffectData = activeEffects.Find(effectData => effectData.uniqueId == deactivateData.effectId);

                if (activeEffectData != null) {
                    Selectable target = new Selectable(unit.id);
                    if (activeEffectData.targets.Contains(target))
                    {
                        activeEffectData.effect.Deactivate(target);
                        // Once the last target is removed the effect leaves the list directly
                        // instead of through the queue.
                        if (activeEffectData.targets.Count == 0)
                            activeEffects.Remove(activeEffectData);
                    }
                }
            }
        }

        public void ActivatePlayCard(Card card, Vector3 position, Unit unit, Player player, float delaySkipTime = 0)
        {
            if (player == null)
            {
                // Without a player nothing is activated.
                Debug.LogError("Something went really wrong - player playing card is null");
                return;
            }
              
            foreach (Power power in card.powers)
            {
                // Only CardPlayed powers of the card fire on play.
                if (power.triggerType == TriggerType.CardPlayed)
                {
                    Dictionary<string, object> namedValues = new Dictionary<string, object>();

                    namedValues.Add(NamedValues.CastPosition, position);
                    // The card's config id is passed under ItemId for the power's expressions.
                    namedValues.Add("ItemId", card.config.Id);
                    
                    if (card.config.Type == CardType.Spell && player.Hero != null)
                    {
                        // If a delay value already exists then always use the card play delay over the player's hero cast animation time
                        float time = player.Hero.animationHandler.GetTimeForTrigger("CastSpell") + 0.2f;
                        // With a cast trigger at 0.5 seconds, 0.2 is added to give 0.7; a skip
                        // time of 0.2 leaves 0.5, and an ExtraDelay of 1 makes 1.5.
                        time -= delaySkipTime;
                        if (power.trigger.HasParameter("Delay"))
                        {
                            float extraDelay = 0f;
                            // On first play the authored Delay is kept as ExtraDelay; because
                            // Delay is overwritten below, later plays read ExtraDelay so the hero
                            // time is not added twice.
                            if (!power.trigger.HasParameter("ExtraDelay"))
                            {
                                extraDelay = power.trigger.GetParameter<Expression>("Delay").EvaluateFloat();
                                power.trigger.AddParameter("ExtraDelay", new Expression(extraDelay));
	                        }
	                        else
	                        {
                                extraDelay = power.trigger.GetParameter<Expression>("ExtraDelay").EvaluateFloat();
                            }

                            time += extraDelay;
                        }
                        else
                        {
                            // A power with no authored Delay records ExtraDelay 0, so later plays
                            // take the first branch and add nothing.
                            power.trigger.AddParameter("ExtraDelay", new Expression(0));
                        }

                        // The computed delay is written into the power's trigger and stays there
                        // for later plays.
                        power.trigger.AddParameter("Delay", new Expression(time));
                    }

                    if (unit == null)
                    {
                        // Without a unit the team comes from the player and no caster id is set.
                        namedValues.Add(NamedValues.CastTeam, (int)player.Team);
                        Activate(card.GetPowerUniqueId(power), power, namedValues);
                    }
                    else
                    {
                        Activate(card.GetPowerUniqueId(power), power, unit, namedValues);
                    }
                }
            }
        }

        public void DeactivateActivePowersBasedOnImpact(Effect.Impact impact)
        {
            foreach (KeyValuePair<int, ActivePowerData> powerPair in activePowers)
            {
                ActivePowerData power = powerPair.Value;
                // Only activated looping powers can be removed here; others are left.
                if (!power.activated || !power.power.hasLoop)
                    continue;

                bool toBeRemoved = false;

                // The loop node's impact decides removal; effects already in activeEffects are not
                // touched.
                toBeRemoved = power.power.loopNode.impact == impact;

                if (toBeRemoved)
                    activePowersToRemove.Add(power.id);
            }

            // Removed entries stop running further loop iterations.
            this.ProcessActivePowerRemoveList();
        }

        public int CreateSimulatedActivePower(Power power)
        {
            // The returned id is the powerId later passed to Activate and the lookups above.
            int id = AllocateID();
            activePowers[id] = new ActivePowerData(id, power, null);
            return id;
        }

        private int AllocateID()
        {
            // Post-increment returns the current value first, so the first id is 0.
            return internalPowerIDCounter++;
        }

        public ActivePowerData GetActivePowerData(int powerId)
        {
            ActivePowerData data = null;
            // Returns null for an unknown id, unlike the indexer used in Activate.
            activePowers.TryGetValue(powerId, out data);
            return data;
        }

        /// <summary>
        /// Signature of OnBeforePowerActivationCallbacks, which receives the entry just before it
        /// is activated.
        /// </summary>
        public delegate void OnPowerDelegate(ActivePowerData powerData);
    }
}
