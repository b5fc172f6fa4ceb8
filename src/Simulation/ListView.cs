using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	/// <summary>
	/// Shows a collection of models, one view per model, made from a template view that sits
	/// inactive under the rows' parent. Views are reused; a filter can hide models.
	/// </summary>
	public class ListView<M, V> : MonoBehaviour, IListView<M> where M : Model<M> where V : View<M>
	{
		public V itemTemplate;

		protected List<M> collection = new List<M>();

		/// <summary>
		/// Called on a view after it has been updated with its model; false hides that model.
		/// </summary>
		protected Func<V, bool> filter;

		private readonly List<V> views = new List<V>();

		protected virtual void Awake()
		{
			if (itemTemplate != null)
			{
				itemTemplate.gameObject.SetActive(false);
			}
		}

		public void SetFilter(Func<V, bool> filter)
		{
			this.filter = filter;
			UpdateItems();
		}

		public void Init(IEnumerable<M> models)
		{
			collection = new List<M>(models);
			UpdateItems();
		}

		public virtual void Add(M model)
		{
			collection.Add(model);
			UpdateItems();
		}

		public virtual void Remove(M model)
		{
			collection.Remove(model);
			UpdateItems();
		}

		/// <summary>
		/// Positions count the shown rows only, so a hidden model does not use one.
		/// </summary>
		public virtual void UpdateItems()
		{
			int pos = 0;
			foreach (M model in collection)
			{
				if (pos == views.Count)
				{
					views.Add(Instantiate(itemTemplate, itemTemplate.transform.parent, false));
				}
				V view = views[pos];
				view.gameObject.SetActive(true);
				model.listView = this;
				UpdateItem(pos, view, model);
				if (filter == null || filter(view))
				{
					pos++;
				}
			}
			for (int i = pos; i < views.Count; i++)
			{
				views[i].gameObject.SetActive(false);
			}
		}

		protected virtual void UpdateItem(int pos, View<M> view, M model)
		{
			view.UpdateView(pos, model);
		}
	}
}
