/*
 * Settings for one filter toggle on an object that must also carry a Toggle. filterType names the
 * kind of filter, and the field that matches it holds the value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(Toggle))]
	public class CardFilterToggle : MonoBehaviour
	{	
		[System.Serializable]
		public enum FilterType
        {
			ThemeFilter,
			ManaFilter,
			ClassFilter,
			CardTypeFilter,
			RarityFilter
		}

		public string	   themeValue;
		public int		   manaValue;
		public CharacterType characterClass;
		public CardType	   cardType;
		public int		   rarityValue;

		/// <summary>
		/// A toggle that is not set up in the inspector defaults to a class filter.
		/// </summary>
		public FilterType   filterType = FilterType.ClassFilter;
	}
}
