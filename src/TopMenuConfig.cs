/*
 * Configures the TopMenu in Awake from inspector settings and this object's MenuState, and Init
 * can be called again after those settings change.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(MenuState))]
	public class TopMenuConfig : MonoBehaviour
	{
		public TopMenu topMenu;
        public bool hasSubCanvas;

        /// <summary>
        /// Defaults to back, level, soft currency and phone.
        /// </summary>
        [EnumFlag]
		public TopMenu.State config = (TopMenu.State.Back | TopMenu.State.Level | TopMenu.State.SoftCurrency | TopMenu.State.Phone);
        public bool hasTopMenuShortcuts = true;

        public void Awake() 
		{
            Init();
		}

        public void Init()
        {
            topMenu.Init(GetComponent<MenuState>(), config, hasSubCanvas, hasTopMenuShortcuts);
        }
	}
}
