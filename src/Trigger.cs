/*
 * Pairs a named trigger with a time, serializable so Unity can store it in fields.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public struct Trigger
	{
		public string name;

		public float time;
	}
}
