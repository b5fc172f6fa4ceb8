/*
 * Sets the AgroRangeMultiplyer property of every battlefield unit to 100 when the step activates.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialDisableAgrosDef : TutorialDef
	{

		protected override void ActivateInstantly()
		{
			foreach (var unit in BattleField.Instance.handler.Logic.units)
			{
				unit.Value.SetPropertyValue(Unit.Property.AgroRangeMultiplyer, 100f);
			}
		}
	}
}
