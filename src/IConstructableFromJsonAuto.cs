namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Marks a tutorial step that is built by JsonUtility from the "Fields" of its JSON: every
	/// public field takes the value of the key of the same name.
	/// </summary>
	public interface IConstructableFromJsonAuto
	{
	}
}
