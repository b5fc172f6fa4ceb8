/*
 * List of simulations that reloads its view each time it gains focus, and pops itself when a
 * simulation battle request is broadcast, as SimulationMenu.Simulate does.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationsMenu : MenuState
	{
		public SimulationListView simulationView;

		public override void Awake ()
		{
			base.Awake ();

			// The message name must match the broadcaster's exact spelling, or requests never
			// reach this menu.
			Messenger<SimulationData>.AddListener("SimulateionBattleRequest", OnSimulationRequest);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Messenger<SimulationData>.RemoveListener("SimulateionBattleRequest", OnSimulationRequest);
		}

		public override void OnFocus (bool focus)
		{
			base.OnFocus (focus);

			if (focus)
			{
				simulationView.Init();
			}
		}

		void OnSimulationRequest (SimulationData arg1)
		{
			Pop();
		}
	}
}
