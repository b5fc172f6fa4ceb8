using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	/// <summary>
	/// One row of a list view, showing the model it was last updated with.
	/// </summary>
	public class View<T> : MonoBehaviour where T : Model<T>
	{
		public T model { get; private set; }

		/// <param name="pos">Position of the row among the rows shown.</param>
		public virtual void UpdateView(int pos, T model)
		{
			this.model = model;
		}
	}
}
