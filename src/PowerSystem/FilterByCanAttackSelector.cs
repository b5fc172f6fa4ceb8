namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	/// <summary>
	/// Filter out units by whether or not they can attack
	/// Inputs: an unit selection
	/// Outputs: a unit selection from which all units with or without an attack have been removed
	/// 
	/// Parameters:
	/// * CanAttack
	/// </summary>
	public class FilterByCanAttackSelector : Selector
	{
		private CanAttackFilter canAttackFilter;

		public FilterByCanAttackSelector(fsData config) : base(config)
		{
			// The config must contain a "Params" dictionary. CanAttack defaults to true.
			var parameters = config.AsDictionary["Params"].AsDictionary;
			bool canAttack = JSONUtils.ParseBool("CanAttack", parameters, true);
			canAttackFilter = new CanAttackFilter(canAttack);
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
				bool filterOut = canAttackFilter.ShouldFilterOut(new Selectable(input[i].unitId), string.Empty, false);

				if (filterOut)
				{
					input.RemoveAt(i);
					// The index is stepped back after removal so the element that shifted into
					// slot i is still checked.
					i--;
				}
			}
		}
	}
}
