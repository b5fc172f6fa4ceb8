/*
 * Fills a stats row from a Pair of name and value strings; any other data leaves both texts
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class PlayerStatsLine : ScrollListEntry
	{
		public DragonFireText statsName;
		public DragonFireText statsValue;

		public override void Init(object data)
		{
			if (data is Pair<string, string>)
			{
				Pair<string, string> stat = (Pair<string, string>)data;
				statsName.Text = stat.first;
				statsValue.Text = stat.second;
			}
		}
	}
}
