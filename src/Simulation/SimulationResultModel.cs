/*
 * List entry that holds one SimulationResultData for the result list.
 */
namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationResultModel : Model<SimulationResultModel>
    {
	    public SimulationResultData result;
    }
}
