/*
 * List entry that holds one SimulationData for the simulation list.
 */
namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationModel : Model<SimulationModel>
    {
	    public SimulationData simulation;
    }
}
