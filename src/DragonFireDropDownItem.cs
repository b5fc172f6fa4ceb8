using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Marks an item of a dropdown's list; LanguageDropDown sizes the list by these and destroys them on close.
	/// </summary>
	public class DragonFireDropDownItem : MonoBehaviour
	{
	}
}
