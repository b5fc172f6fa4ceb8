/*
 * Shows targeting feedback while a card's power is being played, using a pooled reticle prefab and
 * per-unit highlights. PowerVisualizer looks up the ActivePowerData for a power id and forwards
 * init, update, release and return-to-hand calls to the visualization stored on it, creating that
 * visualization on the first init. Highlights go out through two static delegates. Before a power
 * activates, its visualization reclaims the reticle, clears its highlights and is detached.
 */
namespace PrivoTro.DragonFire
{
	using UnityEngine;
	using System.Collections.Generic;
	using PrivoTro.DragonFire.PowerSystem;

	public class PowerVisualization
	{
		public Card card;
		public GameObject reticle;
		/// <summary>
		/// Units currently highlighted, keyed by unit id. Each entry has had the highlight callback
		/// fired and gets the disable callback when it is dropped.
		/// </summary>
		public Dictionary<int, Unit> highlights = new Dictionary<int, Unit>();
		/// <summary>
		/// Scratch set reused by UpdateValidMove. It first holds the ids in the latest simulation,
		/// then only the stale ids waiting to be removed from highlights.
		/// </summary>
		private HashSet<int> currentUnitHighlights = new HashSet<int>();

		public PowerVisualization(Card card)
		{
			this.card = card;
		}

		/// <summary>
		/// Returns null when the card config has no Targeting section, which leaves the reticle
		/// unset.
		/// </summary>
		protected virtual GameObject GetPrefab()
		{
			GameObject prefab = null;

			if (card.config.Targeting != null)
			{
				prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(card.config.Targeting.assetId, false);
			}
			return prefab;
		}

		public void SetupReticle()
		{
			GameObject prefab = GetPrefab();
			// Without a prefab the reticle stays null, and every other method here skips its
			// reticle work.
			reticle = prefab != null ? SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn(prefab.name, new Vector3(-100, 0, 0), Quaternion.identity) : null;

			if (reticle != null)
			{
				// The prefab's own scale is multiplied by the targeting radius. Parenting with
				// false keeps the local transform values under the battlefield.
				reticle.transform.localScale *= card.config.Targeting.radius;
				reticle.transform.SetParent(SingletonMonoBehaviour<BattleField>.Instance.transform, false);
			}
		}

		public void ActivateReticle(bool activate)
		{
			if (reticle != null)
			{
				reticle.SetActive(activate);
			}
		}


		virtual public void Update(SimulatedSelections simulatedSelections, Vector3 newPos)
		{
			if (reticle != null)
			{
				float reticleDiameter = 2 * simulatedSelections.radius;

				// The reticle only grows: with radius 1.5 the diameter is 3, so a scale x of 1
				// becomes 3, while a later radius of 1 (diameter 2) leaves it at 3.
				if (reticle.transform.localScale.x < reticleDiameter)
				{
					reticle.transform.localScale = Vector3.one * 2 * simulatedSelections.radius;

					// When selectsEverything is set, the reticle is hidden by zeroing its scale,
					// and a later call with a positive radius regrows it and zeroes it again.
					if (simulatedSelections.selectsEverything)
					{
						reticle.transform.localScale = Vector3.zero;
					}
				}

				reticle.transform.position = newPos;
			}
		}

		virtual public void UpdateValidMove(SimulatedSelections simulatedSelections)
		{
			// An empty simulation leaves the existing highlights as they are.
			if (simulatedSelections.selections.Count > 0)
			{
				currentUnitHighlights.Clear();

				foreach (SimulatedSelections.SimulatedSelection simulatedSelection in simulatedSelections.selections)
				{
					if (simulatedSelection.selection.type == Selectable.Type.Unit)
					{
						foreach (Selectable selection in simulatedSelection.selection)
						{
							// A unit fires the highlight callback only once while it stays
							// highlighted, with the impact of the first simulated selection that
							// contains it.
							if (!highlights.ContainsKey(selection.unitId))
							{
								Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetCharacter(selection.unitId);
								AddHighlightUnit(unit, simulatedSelection.impact);
								highlights.Add(selection.unitId, unit);
							}

							currentUnitHighlights.Add(selection.unitId);
						}
					}
				}

				// Example: highlights are {1,2} and the simulation selects {2,3}. Unit 3 is
				// highlighted and added, so the set is {2,3}. Unit 1 is unhighlighted and added,
				// and 2 and 3 are removed, leaving {1}, which the last loop deletes. Removal is
				// deferred because the dictionary is being enumerated here.
				foreach (KeyValuePair<int, Unit> highlighted in highlights)
				{
					if (!currentUnitHighlights.Contains(highlighted.Key))
					{
						RemoveHighlightUnit(highlighted.Value);
						currentUnitHighlights.Add(highlighted.Key); // To mark this unit for deletion later
					}
					else
					{
						currentUnitHighlights.Remove(highlighted.Key);
					}
				}

				foreach (int leftOverUnitId in currentUnitHighlights)
				{
					highlights.Remove(leftOverUnitId);
				}
			}
		}

		protected void AddHighlightUnit(Unit unit, Effect.Impact impact)
		{
			PowerVisualizer.OnUnitHighlightCallbacks.Invoke(unit, impact);
		}

		protected void RemoveHighlightUnit(Unit unit)
		{
			if (unit != null)
			{
				PowerVisualizer.OnUnitDisableHighlightCallbacks.Invoke(unit);
			}
		}

		public void RemoveAllHighlights()
		{
			foreach (KeyValuePair<int, Unit> highlighted in highlights)
			{
				PowerVisualizer.OnUnitDisableHighlightCallbacks.Invoke(highlighted.Value);
			}

			highlights.Clear();
		}

		virtual public void OnPowerActivated()
		{
			if (reticle != null)
			{
				// Returns the reticle to the pool. Clearing the field stops later calls from
				// touching the pooled object.
				SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(reticle);
				reticle = null;
			}

			RemoveAllHighlights();
		}

		virtual public void OnCardReleased(ActivePowerData powerData)
		{
			// Left empty intentionally
		}

		/// <summary>
		/// Hides the reticle without reclaiming it, so a later init reuses it through
		/// ActivateReticle.
		/// </summary>
		virtual public void OnCardReEnterHand()
		{
			ActivateReticle(false);
			RemoveAllHighlights();
		}
	}

	/// <summary>
	/// Power visualizer.
	/// </summary>
	public class PowerVisualizer : MonoBehaviour
	{
		public delegate void UnitHighlightDelegate(Unit unit, Effect.Impact impact);
		public delegate void UnitDelegate(Unit unit);

		public static UnitHighlightDelegate OnUnitHighlightCallbacks = delegate (Unit unit, Effect.Impact impact) {};
		public static UnitDelegate OnUnitDisableHighlightCallbacks = delegate (Unit unit) {};

		private Dictionary<int, Power> cachedPowers = new Dictionary<int, Power>();

		/// <summary>
		/// Gets the powerHandler from current battlefield instance.
		/// </summary>
		/// <value>The power handler.</value>
		private PowerHandler powerHandler
		{
			get
			{
				return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler;
			}
		}
		/// <summary>
		/// Unity callback at start
		/// </summary>
		private void Start()
		{
			// Static events outlive this component, so OnDestroy removes the same handlers again.
			PowerHandler.OnBeforePowerActivationCallbacks += OnBeforePowerActivation;
			IngameCardDragSpell.OnCardReleasedCallbacks += OnSpellCardReleased;
		}
		/// <summary>
		/// Unity Callback on destroy
		/// </summary>
		public void OnDestroy()
		{
			PowerHandler.OnBeforePowerActivationCallbacks -= OnBeforePowerActivation;
			IngameCardDragSpell.OnCardReleasedCallbacks -= OnSpellCardReleased;
			cachedPowers.Clear();
		}

		/// <summary>
		/// Inits the vizualization for a unit's power
		/// </summary>
		/// <param name="card">Card</param>
		/// <param name="powerId">Power identifier</param>
		public void InitVizualizationForUnit(Card card, int powerId)
		{
			ActivePowerData powerData = GetActivePowerData(card, powerId);

			// Unit powers get a reticle only when they are area effects and not auras.
			if (powerData != null && powerData.isAOE == true && powerData.isAura == false)
			{
				// A visualization is built once per active power and reused across drags until
				// activation detaches it.
				if (powerData.visualization == null)
				{
					powerData.visualization = new AOEPowerVisualization(card);
					powerData.visualization.SetupReticle();
				}

				powerData.visualization.ActivateReticle(true);
			}
		}

		/// <summary>
		/// Inits the vizualization for a Spell card
		/// </summary>
		/// <param name="card">Card</param>
		/// <param name="powerId">Power identifier</param>
		public void InitVizualizationForSpell(Card card, int powerId)
		{
			ActivePowerData powerData = GetActivePowerData(card, powerId);

			if (powerData != null)
			{
				if (powerData.visualization == null)
				{
					// Spell powers always get one, and area powers get an AOEPowerVisualization.
					if (powerData.isAOE == true)
					{
						powerData.visualization = new AOEPowerVisualization(card);
					}
					else
					{
						powerData.visualization = new PowerVisualization(card);
					}

					powerData.visualization.SetupReticle();
				}

				powerData.visualization.ActivateReticle(true);
			}
		}

		private ActivePowerData GetActivePowerData(Card card, int powerId)
		{
			Power powerForVisualization = null;

			if (!cachedPowers.TryGetValue(card.config.Id, out powerForVisualization))
			{
				powerForVisualization = card.GetPowerOfType(TriggerType.CardPlayed);
				cachedPowers.Add(card.config.Id, powerForVisualization);
			}
			else
			{
				powerForVisualization = cachedPowers[card.config.Id];
			}

			ActivePowerData powerData = null;
			powerHandler.activePowers.TryGetValue(powerId, out powerData);
			return powerData;
		}

		public void OnCardReEnterHand(int powerId)
		{
			ActivePowerData powerData = null;

			if (powerHandler.activePowers.TryGetValue(powerId, out powerData))
			{
				if (powerData.visualization != null)
				{
					powerData.visualization.OnCardReEnterHand();
				}
			}
		}

		private void OnBeforePowerActivation(ActivePowerData powerData)
		{
			if (powerData.visualization != null)
			{
				powerData.visualization.OnPowerActivated();
				// Detached because its reticle was reclaimed, so the next init for this power
				// builds a new one.
				powerData.visualization = null;
			}
		}

		private void OnSpellCardReleased(int powerId)
		{
			ActivePowerData powerData = null;
			if (powerHandler.activePowers.TryGetValue(powerId, out powerData))
			{
				if (powerData.visualization != null)
				{
					powerData.visualization.OnCardReleased(powerData);
				}
			}
		}

		public void UpdateActiveVisualization(int powerId, SimulatedSelections simulatedSelections, Vector3 newPos)
		{
			ActivePowerData powerData = null;
			if (powerHandler.activePowers.TryGetValue(powerId, out powerData))
			{
				// Like UpdateValidMoveActiveVisualization, this skips a missing visualization.
				if (powerData.visualization != null)
				{
					powerData.visualization.Update(simulatedSelections, newPos);
				}
			}
		}

		public void UpdateValidMoveActiveVisualization(int powerId, SimulatedSelections simulatedSelections)
		{
			ActivePowerData powerData = null;
			if (powerHandler.activePowers.TryGetValue(powerId, out powerData))
			{
				if (powerData.visualization != null)
				{
					powerData.visualization.UpdateValidMove(simulatedSelections);
				}
			}
		}
	}
}
