namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	/// <summary>
	/// Filter out units by tag
	/// Inputs: an unit selection
	/// Outputs: either a unit selection from which all units are removed
	///          that don't have a certain tag
	/// Parameters:
	/// * Tags - tags to be selected divided by a comma
	/// * IncludeAll - Since all cards by default include a neutral magical tag
	///                one needs to set this to true if stronger filtering is needed
	/// </summary>
	public class FilterByTagSelector : Selector
	{
		private TagFilter tagFilter;
		private bool includeAll;

		public FilterByTagSelector(fsData config) : base(config)
		{
			var parameters = config.AsDictionary["Params"].AsDictionary;
			// Tags and ExcludeTags default to empty strings. IncludeAll defaults to false.
			string tags = JSONUtils.ParseString("Tags", parameters, string.Empty);
			string excludeTags = JSONUtils.ParseString("ExcludeTags", parameters, string.Empty);
			this.includeAll = JSONUtils.ParseBool("IncludeAll", parameters, false);
			tagFilter = new TagFilter(tags, excludeTags);
		}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			if (input.type != Selectable.Type.Unit)
			{
				return;
			}

			int namedPowerRandomId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.PowerRandomUniqueId, -1);
			// The key joins the power's unique id with the random id, or -1 when none is given,
			// and is passed to the filter for every unit in this pass.
			string powerSelectTargetsId = string.Concat(power.uniqueId, namedPowerRandomId);

			for (int i = 0; i < input.Count; i++)
			{
				bool filterOut = tagFilter.ShouldFilterOut(new Selectable(input[i].unitId), powerSelectTargetsId, includeAll);

				if (filterOut)
				{
					input.RemoveAt(i);
					// The index is stepped back so the element shifted into slot i is still
					// checked.
					i--;
				}
			}
		}
	}
}
