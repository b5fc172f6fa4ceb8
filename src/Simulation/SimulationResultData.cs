/*
 * Serializable outcome of one simulated battle: the result, overtime, damage totals per side and
 * summed maximum health per side.
 */
using System.Text;

namespace PrivoTro.DragonFire.Simulation
{
	[System.Serializable]
	public class SimulationResultData
	{
		public enum Result
		{
			Win,
			Draw,
			Lost
		}
		
		public Result result;
		
		public float player1hp;
		public float player2hp;
		
		public float player1health;
		public float player2health;
		
		public float overtime;

		/// <summary>
		/// Joins result, overtime, player1hp and player2hp with commas, as in "Win,0,120,80"; the
		/// health fields are left out.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(result.ToString());
			sb.Append(",");
			sb.Append(overtime.ToString());
			sb.Append(",");
			sb.Append(player1hp.ToString());
			sb.Append(",");
			sb.Append(player2hp.ToString());
			return sb.ToString();
		}
	}
}
