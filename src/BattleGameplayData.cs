using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Values kept for the whole battle; every power run gets them among its named values.
	/// </summary>
	public class BattleGameplayData : MonoBehaviour
	{
		private Dictionary<string, int> storedValues = new Dictionary<string, int>();

		public Dictionary<string, int> GetStoredValues()
		{
			return storedValues;
		}
	}
}
