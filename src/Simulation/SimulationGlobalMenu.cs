/*
 * Menu that initialises its view from a SimulationGlobalData passed on activation, and throws for
 * any other parameter.
 */
using System;
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationGlobalMenu : MenuState
	{
		public SimulationGlobalView simulationGlobalView;

		public override void OnActivate (object param)
		{
			base.OnActivate (param);

			if (param is SimulationGlobalData)
			{
				simulationGlobalView.Init(param as SimulationGlobalData);
			}
			else
			{
				throw new Exception("No SimulationGlobalData provided to SimulationGlobalMenu");
			}
		}
	}
}
