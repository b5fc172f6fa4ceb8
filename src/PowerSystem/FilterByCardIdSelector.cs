namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	/// <summary>
	/// Filter out units by cardId
	/// Inputs: an unit selection
	/// Outputs: either a unit selection from which all units are removed
	///          that don't have a certain cardId
	///          or one that doesn't have that cardID
	///          (based on whether or not Invert is set)
	/// Parameters:
	/// * CardId - string of cards to filter by divided by a comma
	/// * Invert - filters out all units that don't have the cardId
	/// </summary>
	public class FilterByCardIdSelector : Selector
	{
		private CardIdFilter cardIdFilter;

		public FilterByCardIdSelector(fsData config) : base(config)
		{
			var parameters = config.AsDictionary["Params"].AsDictionary;
			// With no CardId given, the filter receives null. Invert defaults to false.
			string cardIds = JSONUtils.ParseString("CardId", parameters, null);
			bool invert = JSONUtils.ParseBool("Invert", parameters, false);
			cardIdFilter = new CardIdFilter(cardIds, invert);
		}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			// Non-unit selections pass through unchanged.
			if (input.type != Selectable.Type.Unit)
			{
				return;
			}

			for (int i = 0; i < input.Count; i++)
			{
				// The filter is given only the unit id. It gets no power id and no include-all
				// flag.
				bool filterOut = cardIdFilter.ShouldFilterOut(new Selectable(input[i].unitId), string.Empty, false);

				if (filterOut)
				{
					input.RemoveAt(i);
					// The index is stepped back so the element that shifted down after removal
					// isn't skipped.
					i--;
				}
			}
		}
	}
}
