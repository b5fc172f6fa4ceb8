namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Base of the items that a list view shows.
	/// </summary>
	public abstract class Model
	{
	}

	/// <summary>
	/// An item that knows the list view showing it, so its view can ask that list to add or
	/// remove it.
	/// </summary>
	public abstract class Model<T> : Model where T : Model<T>
	{
		public IListView<T> listView;
	}
}
