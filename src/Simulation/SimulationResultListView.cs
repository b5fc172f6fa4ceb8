/*
 * Shows simulation results by wrapping each SimulationResultData in a SimulationResultModel before
 * passing the sequence to the base list's Init.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationResultListView : ListView<SimulationResultModel, SimulationResultItemView>
    {
	    public void Init(IEnumerable<SimulationResultData> results)
        {
	        base.Init(results.Select(result =>
	        {
		        var model = new SimulationResultModel();
		        model.result = result;
		        return model;
	        }));
        }
    }
}
