/*
 * Base for an editable deck: an in-memory card list whose experience and saving are defined by
 * each subclass for its own source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public abstract class DeckAdapter
	{
		public List<Card> deck = new List<Card>();
		public abstract int Experience { get; set; }
		public abstract void Save();
	}
}
