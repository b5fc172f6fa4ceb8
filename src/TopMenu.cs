/*
 * Top bar of a menu that shows back, level, currency, phone and close elements selected by a State
 * bit mask. Init, called with the owning MenuState, toggles each element and can give the bar its
 * own sorting canvas and gate the currency shortcuts. Button handlers act through that MenuState.
 * Listeners added while the bar is enabled let other code refresh or freeze the inventory amount
 * displays under it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace PrivoTro.DragonFire
{
	public class TopMenu : MonoBehaviour
	{
		/// <summary>
		/// Each member is a distinct bit, so any combination fits in one value.
		/// </summary>
		[Flags]
		public enum State
		{
			Back			= (1 << 0),
			Level			= (1 << 1),
			SoftCurrency	= (1 << 2),
			HardCurrency	= (1 << 3),
            PVPCurrency     = (1 << 4),
            Phone           = (1 << 5),
            Close           = (1 << 6)
		}
		
		public RectTransform backButton;
        public RectTransform phoneButton;
        public RectTransform levelbar;
		public RectTransform SoftCurrency;
        public RectTransform HardCurrency;
        public RectTransform PvpCurrency;
        public RectTransform closeButton;
		public PlayerExperienceDisplay experienceDisplay;
		
		private MenuState _menuState;
		public MenuState menuState {
			// Falls back to the nearest MenuState among the parents when none has been assigned.
			get {	return _menuState ?? (_menuState = GetComponentInParent<MenuState>());	}
			set	{	_menuState = value;	}
		}

        private void OnEnable()
        {
            Messenger<bool>.AddListener("SetInventoryAmountUpdatesAllowed", SetInventoryAmountUpdatesAllowed);
            Messenger.AddListener("RefreshTopMenu", RefreshTopMenu);
        }

        private void OnDisable()
        {
            Messenger<bool>.RemoveListener("SetInventoryAmountUpdatesAllowed", SetInventoryAmountUpdatesAllowed);
            Messenger.RemoveListener("RefreshTopMenu", RefreshTopMenu);
        }

        private void SetInventoryAmountUpdatesAllowed(bool enable)
        {
            // Includes inactive children, so hidden currency displays are updated as well.
            InventoryAmountDisplay[] displays = GetComponentsInChildren<InventoryAmountDisplay>(true);
            foreach (InventoryAmountDisplay display in displays)
            {
                display.SetInventoryAmountUpdatesAllowed(enable);
            }
        }

        private void RefreshTopMenu()
        {
            InventoryAmountDisplay[] displays = GetComponentsInChildren<InventoryAmountDisplay>(true);
            foreach (InventoryAmountDisplay display in displays)
            {
                // Every display, including inactive ones, is refreshed with a default ItemPile.
                display.RefreshInventoryAmount(default(ItemPile));
            }
        }

        public void Init(MenuState menuState, State state, bool hasSubCanvas = false, bool currencyShortcutsActive = true)
		{
			this.menuState = menuState;

			// Each element is active only when its bit is set. For example, Back | Level shows the
			// back button and level bar and hides the rest.
			backButton.gameObject.SetActive(CheckFlag(state, State.Back));
			levelbar.gameObject.SetActive(CheckFlag(state, State.Level));
			SoftCurrency.gameObject.SetActive(CheckFlag(state, State.SoftCurrency));
			HardCurrency.gameObject.SetActive(CheckFlag(state, State.HardCurrency));
			PvpCurrency.gameObject.SetActive(CheckFlag(state, State.PVPCurrency));
            phoneButton.gameObject.SetActive(CheckFlag(state, State.Phone));
            closeButton.gameObject.SetActive(CheckFlag(state, State.Close));

            if (hasSubCanvas)
                AddSubCanvas();

            if (currencyShortcutsActive)
                SetTopMenuShortcuts();
		}

        private void SetTopMenuShortcuts()
        {
            bool isAvailable = true;

            // While the tutorial is enabled, the currency buttons are interactable only once the
            // TopMenuShortcutsAvailable game value is above zero. Otherwise they are always
            // interactable.
            if (TutorialManager.Instance != null && TutorialManager.Instance.tutorialEnabled)
            {
                isAvailable = ClientMetaGame.MetaPlayer.gameValues.GetValue(GameValueId.TopMenuShortcutsAvailable) > 0;
            }

            SoftCurrency.GetComponent<Button>().interactable = isAvailable;
            HardCurrency.GetComponent<Button>().interactable = isAvailable;
        }

        private void AddSubCanvas()
        {
            // The bar gets its own canvas on the root canvas's layer, overriding sorting on the
            // "UI" sorting layer at order 2. A GraphicRaycaster is added so its buttons still
            // receive clicks on the new canvas.
            Canvas canvas = this.gameObject.GetOrAddComponent<Canvas>();
            Canvas rootCanvas = canvas.rootCanvas;
            canvas.gameObject.layer = rootCanvas.gameObject.layer;
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = 2;

            this.gameObject.GetOrAddComponent<GraphicRaycaster>();
        }
		
		/// <summary>
		/// True only when every bit of flag is set in state. For example, with state Back | Level
		/// (binary 11) and flag Level (10), state &amp; flag is 10, which equals flag.
		/// </summary>
		bool CheckFlag(State state, State flag)
		{
			State res = state & flag;
			bool b = res == flag;
			return b;
		}
			
		/// <summary>
		/// Runs the state's home handling, which by default pops it, then broadcasts
		/// "OnGoBackClicked".
		/// </summary>
		public void Back()
		{
			menuState.OnHomePressed();
            Messenger.Broadcast("OnGoBackClicked");
		}

        public void Close()
        {
            menuState.OnClosePressed();
        }

        public void PhoneUI()
        {
            PhoneUIMenuState.Show(menuState);
        }

        public void OpenCardPack()
        {
            // Skips the push when the store is already anywhere in the menu stack, so repeated
            // taps open a single store.
            if (MenuManager.instance.IsStateInMenuStack("CardPackStoreScene") == false)
            {
                menuState.PushChild("CardPackStoreScene");
            }
        }

        public void GetMoreCash()
        {
            GotoCardPackStore(StoreConstants.Category.HardCurrency);
        }

        public void GetMoreCoins()
        {
            GotoCardPackStore(StoreConstants.Category.SoftCurrency);
        }

        private void GotoCardPackStore(StoreConstants.Category category)
        {
            if (MenuManager.instance.IsStateInMenuStack("CardPackStoreScene") == false)
            {
                // The store receives the category to focus on as its push parameter.
                CardPackStoreHandler.InitializationData data = new CardPackStoreHandler.InitializationData() { focusOn = category };
                menuState.PushChild("CardPackStoreScene", data);
            }
        }
    }
}
