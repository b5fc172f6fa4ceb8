/*
 * A singleton that survives scene loads and keeps one CardUI pool per prefab key. Get moves an
 * entry from the available queue to the in-use queue, activates it and registers its listener.
 * Reclaim finds the pool through the card config's CardUIId and parents the instance back under
 * this object. The "OnSceneChange" and "ReclaimAllCardUIPrefabs" messages drain every in-use
 * queue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardUIPrefabPool : OnDemandSingletonMonoBehaviour<CardUIPrefabPool>
	{
		protected override bool DestroyOnLoad { get { return false; } }

		private struct CardUIPoolEntry
		{
			public CardUI cardUI;
			public CardUIPoolEntry(CardUI cardUI)
			{
				this.cardUI = cardUI;
			}
		}
		private class CardUIPoolInternal
		{
			public Queue<CardUIPoolEntry> availablePool;
			public Queue<CardUIPoolEntry> inUsePool;
			public string type;
			public CardUIPoolInternal(string type)
			{
				this.type = type;

				availablePool = new Queue<CardUIPoolEntry>();
				inUsePool = new Queue<CardUIPoolEntry>();

				// Each pool starts with poolSize instances (10 by default). The value is read when
				// OnAwake builds the pools, so changes must come before that.
				ExpandPool(poolSize);
			}

			public CardUI Get()
			{
				if (availablePool.Count == 0)
					ExpandPool(1);

				CardUIPoolEntry e = availablePool.Dequeue();
				inUsePool.Enqueue(e);
				var cardUI = e.cardUI;
				cardUI.gameObject.SetActive(true);
				cardUI.OnInstantiate();
				return cardUI;
			}

			void ExpandPool(int amount)
			{
				GameObject prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(type);
				for (int i = 0; i < amount; i++)
				{
					// Each instance is created under the pool singleton and flagged as pooled
					// while it is inactive, so its Start will not register a second listener.
					var obj = Instantiate(prefab, OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.transform, false) as GameObject;
					CardUI cardUI = obj.GetComponent<CardUI>();
					cardUI.SetIsPooledObject(true);
					cardUI.gameObject.SetActive(false);
					cardUI.SetInPool(true);
					availablePool.Enqueue(new CardUIPoolEntry(cardUI));
				}
			}

			public void ReclaimAll()
			{
				while (inUsePool.Count > 0)
				{
					CardUIPoolEntry e = inUsePool.Dequeue();
					var cardUI = e.cardUI;
					if (cardUI != null)
					{
						Debug.Log("Reclaiming " + e + "[" + type + "], pool sizes: " + "(" + availablePool.Count + "/" + inUsePool.Count + ")");
						Reclaim(cardUI);
					}
				}
			}

			/// <summary>
			/// An instance already parented under the pool counts as reclaimed, so it is not
			/// enqueued twice. Individual reclaims leave the entry in inUsePool, and ReclaimAll
			/// later dequeues it and skips it through this check.
			/// </summary>
			public void Reclaim(CardUI cardUI)
			{
				if (cardUI.transform.parent != OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.transform)
				{
					availablePool.Enqueue(new CardUIPoolEntry(cardUI));
					cardUI.OnReclaim();
					cardUI.transform.SetParent(OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.transform, false);
					cardUI.transform.localScale = Vector3.one;
					cardUI.gameObject.SetActive(false);
					cardUI.image.sprite = null;
				}
			}
		}

		public string CharCardUI = "CharCardUI";
		public string SpellCardUI = "SpellCardUI";
		public static int poolSize = 10;

		Dictionary<string, CardUIPoolInternal> prefabPools;

		protected override void OnAwake()
		{
			prefabPools = new Dictionary<string, CardUIPoolInternal>();
			prefabPools[CharCardUI] = new CardUIPoolInternal(CharCardUI);
			prefabPools[SpellCardUI] = new CardUIPoolInternal(SpellCardUI);

			Messenger.AddListener("OnSceneChange", OnSceneChange);
			Messenger.AddListener("ReclaimAllCardUIPrefabs", ReclaimAll);
		}

		void OnSceneChange()
		{
			ReclaimAll();
		}

		public void ReclaimAll()
		{
			foreach (var p in prefabPools.Values)
				p.ReclaimAll();
		}

		public CardUI GetCardUI(string type)
		{
			var cardUI = prefabPools[type].Get();
			cardUI.SetInPool(false);
			return cardUI;
		}

		public void Reclaim(CardUI cardUI)
		{
			// The key must match a pool built in OnAwake ("CharCardUI" or "SpellCardUI" by
			// default), or the dictionary lookup throws.
			string type = cardUI.config.CardUIId;
			var pool = prefabPools[type];
			pool.Reclaim(cardUI);
		}

	}
}
