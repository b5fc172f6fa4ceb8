/*
 * Shows one stat row as "name: current value", in gray when the stat config is not visible, and
 * clears the text when there is no model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class CardStatItemView : View<CardStatModel>
	{
		private Text _text;
		/// <summary>
		/// The first child Text is found on first use and then cached.
		/// </summary>
		private Text text
		{
			get { return _text ?? (_text = GetComponentInChildren<Text>()); }
		}

		public override void UpdateView(int pos, CardStatModel model)
		{
			base.UpdateView(pos, model);
			if (model != null)
			{
				text.text = model.stat.config.name + ": " + model.stat.Format(CardStatConfig.ValueType.CurrentValue, model.card);
				text.color = model.stat.config.visible ? Color.black : Color.gray;
			}
			else
			{
				text.text = string.Empty;
			}
		}
	}
}
