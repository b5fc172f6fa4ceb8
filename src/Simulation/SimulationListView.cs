/*
 * Lists stored simulations and reloads them each time the component is enabled. Each loaded
 * SimulationData is wrapped in a SimulationModel.
 */
using System.Linq;
using UnityEngine;
namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationListView : ListView<SimulationModel, SimulationItemView>
    {
	    public void OnEnable()
	    {
		    Init();
	    }

	    public void Init()
        {
	        Init(SimulationDataIO.LoadSimulations().Select(simulation =>
	        {
		        var model = new SimulationModel();
		        model.simulation = simulation;
		        return model;
	        }));
        }

        private void OnSimulationFinished(SimulationData simulation)
        {
	        UpdateItems();
        }

        public override void Remove(SimulationModel model)
        {
	        base.Remove(model);
	        // Besides dropping the row, this deletes the stored simulation through
	        // SimulationDataIO.
	        SimulationDataIO.RemoveSimulation(model.simulation);
        }
    }
}
