/*
 * MonoBehaviour with no members, so it adds no behaviour of its own.
 */
using UnityEngine;
namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationView : MonoBehaviour
    {
    }
}
