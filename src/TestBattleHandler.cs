/*
 * Battle handler for test scenes. It installs TestBattleLogic as its logic and gives each unit an
 * initialized TestUnitHandler linked to that logic.
 */
namespace PrivoTro.DragonFire
{
	public class TestBattleHandler : LocalBattleHandler
	{
		protected override void SetBattleLogic()
		{
			Logic = gameObject.GetOrAddComponent<TestBattleLogic>();
			base.SetBattleLogic();
		}

		protected override UnitHandler InitializeUnit(Unit unit)
		{
			var unitHandler = unit.gameObject.GetOrAddComponent<TestUnitHandler>();
			unitHandler.Init();
			unitHandler.logic = Logic as TestBattleLogic;
			return unitHandler;
		}
	}
}
