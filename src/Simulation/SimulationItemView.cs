/*
 * Shows one saved simulation as its converted timestamp and name. Its buttons broadcast messages
 * to open the simulation or run it again, or remove its model from the owning list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationItemView : View<SimulationModel>
	{
		public Text text;
		
		public override void UpdateView(int pos, SimulationModel model)
		{
			base.UpdateView(pos, model);
			
			if (model != null)
			{
				// timeStamp is read as Unix time through Epoch.FromUnix; the same value names the
				// simulation's file.
				text.text = Epoch.Epoch.FromUnix(model.simulation.timeStamp).ToString() + " " + model.simulation.name;
			}
			else
			{
				text.text = string.Empty;
			}
		}
		
		public void OpenSimulation()
		{
			Messenger<string, object>.Broadcast("InSceneMenuState", "SimulationMenu", model.simulation);
		}
		
		public void SimulateAgain()
		{
			Messenger<SimulationData>.Broadcast("SimulateionBattleRequest", model.simulation);
		}
		
		public void Remove()
		{
			model.listView.Remove(model);
		}
	}
}
