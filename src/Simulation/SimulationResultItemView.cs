/*
 * Draws one row of simulation results. It writes seven text fields from the model's
 * SimulationResultData, or blanks all of them when there is no model.
 */
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
    public class SimulationResultItemView : View<SimulationResultModel>
    {
	    public Text iterationText;
	    public Text outcomeText;
	    public Text durationText;
	    public Text player1HPText;
	    public Text player2HPText;
	    public Text player1DMGText;
	    public Text player2DMGText;

	    public override void UpdateView(int pos, SimulationResultModel model)
	    {
		    base.UpdateView(pos, model);
		    if (model != null)
		    {
			    // The row number is the list position, not a value taken from the result.
			    iterationText.text = pos.ToString();
			    outcomeText.text = model.result.result.ToString();
			    // The duration field shows overtime, and the DMG fields below show player1hp and
			    // player2hp, while the HP fields show the health values.
			    durationText.text = model.result.overtime.ToString();
			    player1HPText.text = model.result.player1health.ToString();
			    player2HPText.text = model.result.player2health.ToString();
			    player1DMGText.text = model.result.player1hp.ToString();
			    player2DMGText.text = model.result.player2hp.ToString();
		    }
		    else
		    {
			    // Clearing every field stops a view without a model from still showing an earlier
			    // row's values.
			    iterationText.text = string.Empty;
			    outcomeText.text = string.Empty;
			    durationText.text = string.Empty;
			    player1HPText.text = string.Empty;
			    player2HPText.text = string.Empty;
			    player1DMGText.text = string.Empty;
			    player2DMGText.text = string.Empty;
		    }
	    }
    }
}
