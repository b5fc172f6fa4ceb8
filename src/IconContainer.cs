/*
 * Keeps one floating status icon per asset name above a unit, with several effects sharing one
 * icon. AddIcon either adds the effect to an existing handler or creates a layout holder, spawns
 * the icon from the pool, and sizes the holder to the icon's width. RemoveIcon removes an effect,
 * and the entry is dropped once no effects remain. When the tracked unit dies, every icon animates
 * away. IconHandler shows whichever effect remains active longest.
 */
using PrivoTro.DragonFire.PowerSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class IconContainer : MonoBehaviour
	{
		public Canvas canvas
		{
			get
			{
				if(_canvas == null)
				{
					_canvas = this.GetComponent<Canvas>();
				}
				return _canvas;
			}
		}

		public Unit unit;
		[SerializeField]
		private Transform container;
		[SerializeField]
		private GameObject iconHolderGO;

		private Canvas _canvas;

		/// <summary>
		/// Keyed by asset name, each entry is one visible icon together with every effect currently
		/// using it.
		/// </summary>
		public Dictionary<string, IconHandler> activeIcons = new Dictionary<string, IconHandler>();

		private void OnEnable()
		{
			Unit.OnUnitDiedCallbacks += OnUnitDied;
		}

		private void OnDisable()
		{
			Unit.OnUnitDiedCallbacks -= OnUnitDied;
		}

		private void OnUnitDied(Unit unit)
		{
			// The died event is static and fires for every unit, so units are matched by id.
			if(this.unit.id == unit.id)
			{
				RemoveAllIcons();
			}
		}

		public void AddIcon(string assetName, Effect effect)
		{
			if(activeIcons.ContainsKey(assetName))
			{
				activeIcons[assetName].AddEffect(effect);
				return;
			}
			GameObject g = UnityEngine.Object.Instantiate(iconHolderGO);
			g.transform.SetParent(container, false);
			GameObject icon = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn(assetName);
			// If the pool returns nothing, no entry is recorded, so a later call with the same
			// name creates a new holder and tries again.
			if(icon != null)
			{
				RectTransform rt = icon.GetComponent<RectTransform>();
				// The holder takes the icon's width as its preferred width, so the container's
				// layout makes room for the icon.
				g.GetComponent<LayoutElement>().preferredWidth = rt.rect.width;
				g.GetComponent<LayoutElement>().CalculateLayoutInputHorizontal();
				icon.transform.SetParent(g.transform, false);
				FloatingIcon i = icon.GetComponent<FloatingIcon>();
				i.Init(unit);
				activeIcons.Add(assetName, new IconHandler(i, effect));
			}
		}

		public void RemoveIcon(string type, Effect effect)
		{
			// Unknown names are ignored. The handler animates its icon away itself when its last
			// effect is removed.
			if(activeIcons.ContainsKey(type))
			{
				activeIcons[type].RemoveEffect(effect);
				if(activeIcons[type].activeEffects.Count == 0)
				{
					activeIcons.Remove(type);
				}
			}
		}

		private void RemoveAllIcons()
		{
			foreach(KeyValuePair<string, IconHandler> kvp in activeIcons)
			{
				kvp.Value.RemoveIcon();
			}
			// The dictionary is cleared after the loop, because removing entries while enumerating
			// it would throw.
			activeIcons.Clear();
		}
	}

	public class IconHandler
	{
		public FloatingIcon icon;

		public List<Effect> activeEffects;
		public Effect activeEffect;
		public IconHandler(FloatingIcon icon, Effect effect) 
		{
			this.icon = icon;
			activeEffects = new List<Effect>();
			AddEffect(effect);
  		}

		public void AddEffect(Effect effect)
		{
			activeEffects.Add(effect);
			UpdateEffect();
			icon.UpdateData(activeEffect);
		}

		public void RemoveEffect(Effect effect)
		{
			// Removing an effect that is not in the list still refreshes the icon, or animates it
			// away if the list is empty.
			if(activeEffects.Count > 0 && activeEffects.Contains(effect))
			{
				activeEffects.Remove(effect);
			}
			if(activeEffects.Count == 0)
			{
				icon.AnimateAway();
			}
			else
			{
				UpdateEffect();
				icon.UpdateData(activeEffect);
			}
		}

		public void RemoveIcon()
		{
			activeEffects.Clear();
			icon.AnimateAway();
		}

		private void UpdateEffect()
		{
			// Picks the effect with the most time remaining. Example: effects with 3 s and 7 s
			// left select the 7 s one. An effect with no elapsed-time trigger, or none with time
			// left, counts as infinite: it wins at once and the search stops.
			float longestTime = 0;
			// Get the longest remaining time out of the active effects
			for(int i = 0; i < activeEffects.Count; i++)
			{
				EndTrigger[] lifetimeHasExpiredTriggers = activeEffects[i].GetEndTriggersOfType(EndTriggerType.ElapsedTimeSinceActivation);
				bool found = false;
				for(int j = 0; j < lifetimeHasExpiredTriggers.Length; j++)
				{
					Expression expression = lifetimeHasExpiredTriggers[j].GetParameter<Expression>("ElapsedTime");
					activeEffects[i].UpdateConstants(expression);
					float timeRemaining = expression.EvaluateFloat() - activeEffects[i].timeSinceActivation;
					if(timeRemaining > 0)
					{
						found = true;
					}
					if(timeRemaining > longestTime)
					{
						longestTime = timeRemaining;
						activeEffect = activeEffects[i];
					}
				}
				if(!found)
				{
					longestTime = Mathf.Infinity;
					activeEffect = activeEffects[i];
					break;
				}
			}
		}
	}
}
