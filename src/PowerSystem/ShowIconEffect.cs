/*
 * Adds an icon named by the AssetId parameter to a unit's icon container on activation and removes
 * it on deactivation, passing this effect as the owner both times. With HideIcon set, both steps
 * return at once. A unit that GetCharacter cannot find is skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using System;

namespace PrivoTro.DragonFire.PowerSystem
{
	public class ShowIconEffect : Effect
	{
		private string assetId;
		private bool hideIcon;
		
		public ShowIconEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
		{
			Dictionary<string, fsData> prms = config["Params"].AsDictionary;
			
			assetId = JSONUtils.ParseString("AssetId", prms, null);
			// Convert.ToBoolean accepts "true" or "false" in any letter case; any other text
			// throws a FormatException.
			hideIcon = System.Convert.ToBoolean(JSONUtils.ParseString("HideIcon", prms, "false"));
		}

		protected override void Activate(int unitId)
		{
			if (hideIcon)
			{
				// no icon needs to be shown
				return;
			}
			
		    Unit character = GetCharacter(unitId);
		    if (character == null)
		    {
		        return;
		    }
		    
			character.iconContainer.AddIcon(assetId, this);
		}
		
		protected override void Deactivate(int unitId)
		{
			if (hideIcon)
			{
				// no icon to hide
				return;
			}
		    
		    Unit character = GetCharacter(unitId);
		    if (character == null)
		    {
		        return;
		    }

		    character.iconContainer.RemoveIcon(assetId, this);
		}
	}
}
