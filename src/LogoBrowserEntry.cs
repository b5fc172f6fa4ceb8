/*
 * Shows one team logo choice in a browser list. SelectLogo broadcasts its id as
 * OnTeamLogoSelected.
 */
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class LogoBrowserEntry : ScrollListEntry
	{
        private int logoId;

		public override void Init(object data)
		{
			if(data is KeyValuePair<int, string>)
			{
				var iconData = (KeyValuePair<int, string>)data;
				Image temp = GetComponent<Image>();
				if(temp != null)
				{
					try
					{	
						// If the asset lookup throws, the exception is dropped and the image keeps
						// its current sprite, while logoId is still set below.
						temp.sprite = AssetManagement.Instance.AssetCache.GetAsset<UnityEngine.Sprite>(iconData.Value, false);
					} 
					catch 
					{
					}
				}
                logoId = iconData.Key;
			}
		}

        public void SelectLogo()
        {
            Messenger<int>.Broadcast("OnTeamLogoSelected", logoId);
        }
	}
}
