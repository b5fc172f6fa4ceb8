/*
 * Generic confirmation popup driven by a Confirmation object. OnActivate keeps the requested
 * layout, destroys the other one, and points the private references at the kept layout's widgets.
 * It then fills the title and message, picks default button styles from the button count, and sets
 * up up to three buttons. It also copies the callbacks, per-button pop flags and sounds into
 * fields that the click handlers read later. Each button click plays its sound, runs its callback
 * and then pops, unless that button's pop is disabled. The close button always pops.
 * GetNotificationEnablePopupConfig builds a ready-made two-button Confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace PrivoTro.DragonFire
{
    public class UserConfirmationPopup : Popup
    {
        /// <summary>
        /// Only the layout chosen in OnActivate survives. The GameObject of the other layout is
        /// destroyed.
        /// </summary>
        public ConfirmationPopupLayout HorizontalLayoutPopup;
        public ConfirmationPopupLayout VerticalLayoutPopup;

        /// <summary>
        /// These are null until SetLayoutReferences copies them from the kept layout, so OnActivate
        /// must run first.
        /// </summary>
        private DragonFireText Title;
        private DragonFireText Message;
        private GameObject ButtonOne;
        private GameObject ButtonTwo;
        private GameObject ButtonThree;
        private Button CloseButton;
        private GameObject LoadingAnimation;

        /// <summary>
        /// These are copied from the Confirmation on each activation. A null callback means the
        /// click only plays its sound and pops.
        /// </summary>
        private Action ButtonTwoClickAction;
        private Action ButtonOneClickAction;
        private Action ButtonThreeClickAction;
        private Action CloseButtonClickAction;
        /// <summary>
        /// These defaults apply until an activation overwrites them. A null or empty sound plays
        /// nothing.
        /// </summary>
        private string SoundButton2 = "Play_POPUP_BUTTON";
        private string SoundButton1 = "Play_POPUP_BUTTON";
        private string SoundButton3 = "Play_POPUP_BUTTON";
        private string SoundClose = "Play_POPUP_X";

        /// <summary>
        /// When true, that button's click leaves the popup open after its callback.
        /// </summary>
        private bool DisablePopButtonTwo = false;
        private bool DisablePopButtonOne = false;
        private bool DisablePopButtonThree = false;

        /// <summary>
        /// A confirmation switches to another of its scene, and a scene is unloaded by its name, so
        /// popping only deactivates it.
        /// </summary>
        public override OnPopAction onPopAction { get { return OnPopAction.Disable; } set { } }

        /// <summary>
        /// Describes one popup: texts, up to three buttons, callbacks, icons, sounds and layout. A
        /// button is set up only when its name is non-empty. A ButtonType of None lets OnActivate
        /// choose a style from the number of buttons.
        /// </summary>
        public class Confirmation
        {
            public string Title;
            public string Message;

            public string ButtonTwoName = string.Empty;
            public Action ButtonTwoClickAction;
            public string ButtonOneName = string.Empty;
            public Action ButtonOneClickAction;
            public string ButtonThreeName = string.Empty;
            public Action ButtonThreeClickAction;
            /// <summary>
            /// Hides the close button's image and makes it non-interactable, which also makes the
            /// back key do nothing.
            /// </summary>
            public bool DisableCloseButton;
            public Action CloseButtonClickAction;
            public bool ShowLoadingAnimation;

            public bool DisablePopButtonOne = false;
            public bool DisablePopButtonTwo = false;
            public bool DisablePopButtonThree = false;

            public Sprite ButtonTwoIcon;
            public Sprite ButtonOneIcon;
            public Sprite ButtonThreeIcon;

            public string SoundOpen = "Play_POPUP_APPEAR";
            public string SoundClose = "Play_POPUP_X";
            public string SoundButton2 = "Play_POPUP_BUTTON";
            public string SoundButton1 = "Play_POPUP_BUTTON";
            public string SoundButton3 = "Play_POPUP_BUTTON";

            public PopupLayout Layout = PopupLayout.Horizontal;

            public ButtonType ButtonTwoType = ButtonType.None;
            public ButtonType ButtonOneType = ButtonType.None;
            public ButtonType ButtonThreeType = ButtonType.None;

            /// <summary>
            /// None means no style was chosen. OnActivate fills in a default, and SetupButton
            /// treats any leftover None as Neutral.
            /// </summary>
            public enum ButtonType
            {
                Neutral,
                Positive,
                Negative,
                NeutralWithIcon,
                None
            }

            public enum PopupLayout
            {
                Vertical,
                Horizontal
            }
        }

        public void OnButtonOneClick()
        {
            if (!string.IsNullOrEmpty(SoundButton1))
                GetComponent<SoundPlayer>().PlaySoundEvent(SoundButton1);

            // The callback runs before Pop, so it runs while the popup is still active.
            if (ButtonOneClickAction != null)
                ButtonOneClickAction();

            if (!DisablePopButtonOne)
                Pop();
        }
        public void OnCloseButtonClick()
        {
            if (!string.IsNullOrEmpty(SoundClose))
                GetComponent<SoundPlayer>().PlaySoundEvent(SoundClose);

            if (CloseButtonClickAction != null)
                CloseButtonClickAction();

            // Close has no disable flag and always pops after its callback.
            Pop();
        }

        public void OnButtonTwoClick()
        {
            if (!string.IsNullOrEmpty(SoundButton2))
                GetComponent<SoundPlayer>().PlaySoundEvent(SoundButton2);

            if (ButtonTwoClickAction != null)
                ButtonTwoClickAction();

            if (!DisablePopButtonTwo)
                Pop();
        }

        public void OnButtonThreeClick()
        {
            if (!string.IsNullOrEmpty(SoundButton3))
                GetComponent<SoundPlayer>().PlaySoundEvent(SoundButton3);

            if (ButtonThreeClickAction != null)
                ButtonThreeClickAction();

            if (!DisablePopButtonThree)
                Pop();
        }

        public override void OnActivate(object param)
        {
            // The base runs first. A parameter that is not a Confirmation leaves the previous
            // setup in place.
            base.OnActivate(param);
            if (param is Confirmation)
            {
                Confirmation confirmation = param as Confirmation;

                // Any value other than Vertical uses the horizontal layout.
                if (confirmation.Layout == Confirmation.PopupLayout.Vertical)
                {
                    if (VerticalLayoutPopup != null)
                        SetLayoutReferences(VerticalLayoutPopup);

                    if (HorizontalLayoutPopup != null)
                        Destroy(HorizontalLayoutPopup.gameObject);
                }
                else
                {
                    if (HorizontalLayoutPopup != null)
                        SetLayoutReferences(HorizontalLayoutPopup);

                    if (VerticalLayoutPopup != null)
                        Destroy(VerticalLayoutPopup.gameObject);
                }

                // The close button is only ever disabled here, never re-enabled.
                if (confirmation.DisableCloseButton)
                {
                    CloseButton.GetComponent<Image>().enabled = false;
                    CloseButton.interactable = false;
                }

                // An empty title hides the title's parent container, not just the text.
                if (!string.IsNullOrEmpty(confirmation.Title))
                {
                    Title.transform.parent.gameObject.SetActive(true);
                    Title.Text = confirmation.Title;
                }
                else
                {
                    Title.transform.parent.gameObject.SetActive(false);
                }
                      
                Message.Text = confirmation.Message;

                // Only None types are replaced, and the Confirmation object itself is changed.
                // With two unset buttons, One becomes Negative and Two Positive. With three, they
                // become Negative, Neutral and Positive. A count of 0 keeps None.
                switch (GetActiveButtonsOnPopup(confirmation))
                {
                    case 1:
                        confirmation.ButtonOneType = confirmation.ButtonOneType != Confirmation.ButtonType.None ? confirmation.ButtonOneType : Confirmation.ButtonType.Neutral;
                        break;
                    case 2:
                        confirmation.ButtonOneType = confirmation.ButtonOneType != Confirmation.ButtonType.None ? confirmation.ButtonOneType : Confirmation.ButtonType.Negative;
                        confirmation.ButtonTwoType = confirmation.ButtonTwoType != Confirmation.ButtonType.None ? confirmation.ButtonTwoType : Confirmation.ButtonType.Positive;
                        break;
                    case 3:
                        confirmation.ButtonOneType = confirmation.ButtonOneType != Confirmation.ButtonType.None ? confirmation.ButtonOneType : Confirmation.ButtonType.Negative;
                        confirmation.ButtonTwoType = confirmation.ButtonTwoType != Confirmation.ButtonType.None ? confirmation.ButtonTwoType : Confirmation.ButtonType.Neutral;
                        confirmation.ButtonThreeType = confirmation.ButtonThreeType != Confirmation.ButtonType.None ? confirmation.ButtonThreeType : Confirmation.ButtonType.Positive;
                        break;
                }


                // Buttons with empty names are left as they are.
                SetupButton(ButtonOne, confirmation.ButtonOneType, confirmation.ButtonOneName, confirmation.ButtonOneIcon);
                SetupButton(ButtonTwo, confirmation.ButtonTwoType, confirmation.ButtonTwoName, confirmation.ButtonTwoIcon);
                SetupButton(ButtonThree, confirmation.ButtonThreeType, confirmation.ButtonThreeName, confirmation.ButtonThreeIcon);

                ButtonTwoClickAction = confirmation.ButtonTwoClickAction;
                ButtonOneClickAction = confirmation.ButtonOneClickAction;
                ButtonThreeClickAction = confirmation.ButtonThreeClickAction;
                CloseButtonClickAction = confirmation.CloseButtonClickAction;

                DisablePopButtonTwo = confirmation.DisablePopButtonTwo;
                DisablePopButtonOne = confirmation.DisablePopButtonOne;
                DisablePopButtonThree = confirmation.DisablePopButtonThree;

                // A layout may have no loading animation.
                if (LoadingAnimation != null) 
                    LoadingAnimation.SetActive(confirmation.ShowLoadingAnimation);
                
                // The open sound plays right away. The other sounds are stored for the click
                // handlers.
                if (!string.IsNullOrEmpty(confirmation.SoundOpen))
                    GetComponent<SoundPlayer>().PlaySoundEvent(confirmation.SoundOpen);

                SoundButton2 = confirmation.SoundButton2;
                SoundButton1 = confirmation.SoundButton1;
                SoundButton3 = confirmation.SoundButton3;
                SoundClose = confirmation.SoundClose;
            }
        }

        /// <summary>
        /// Counts only names filled from button one onward. For example, names for One and Three
        /// but not Two return 0.
        /// </summary>
        private int GetActiveButtonsOnPopup(Confirmation confirmation)
        {
            if (!string.IsNullOrEmpty(confirmation.ButtonOneName) && string.IsNullOrEmpty(confirmation.ButtonTwoName) && string.IsNullOrEmpty(confirmation.ButtonThreeName))
                return 1;
            if (!string.IsNullOrEmpty(confirmation.ButtonOneName) && !string.IsNullOrEmpty(confirmation.ButtonTwoName) && string.IsNullOrEmpty(confirmation.ButtonThreeName))
                return 2;
            if (!string.IsNullOrEmpty(confirmation.ButtonOneName) && !string.IsNullOrEmpty(confirmation.ButtonTwoName) && !string.IsNullOrEmpty(confirmation.ButtonThreeName))
                return 3;

            return 0;
        }

        /// <summary>
        /// Chooses a state child from DragonfireButtonStates by type and activates it, leaving the
        /// other states as they are. It then sets the text, and the icon only when one is given.
        /// Nothing happens for an empty text.
        /// </summary>
        private void SetupButton(GameObject button, Confirmation.ButtonType type, string text, Sprite icon)
        {
            if (!string.IsNullOrEmpty(text))
            {
                DragonFireButton selectButton = null;

                switch (type)
                {
                    case Confirmation.ButtonType.Positive:
                        selectButton = button.GetComponent<DragonfireButtonStates>().PositiveButtonState;
                        selectButton.gameObject.SetActive(true);
                        break;
                    case Confirmation.ButtonType.Neutral:
                        selectButton = button.GetComponent<DragonfireButtonStates>().NeutralButtonState;
                        selectButton.gameObject.SetActive(true);
                        break;
                    case Confirmation.ButtonType.NeutralWithIcon:
                        selectButton = button.GetComponent<DragonfireButtonStates>().NeutralButtonWithIconState;
                        selectButton.gameObject.SetActive(true);
                        break;
                    case Confirmation.ButtonType.Negative:
                        selectButton = button.GetComponent<DragonfireButtonStates>().NegativeButtonState;
                        selectButton.gameObject.SetActive(true);
                        break;
                    default:
                        selectButton = button.GetComponent<DragonfireButtonStates>().NeutralButtonState;
                        selectButton.gameObject.SetActive(true);
                        break;
                }

                selectButton.text = text;
                if (icon != null)
                    selectButton.iconImage = icon;
            }
        }

        /// <summary>
        /// Points the private fields at one layout's widgets so the rest of the class works with
        /// either layout.
        /// </summary>
        private void SetLayoutReferences(ConfirmationPopupLayout popup)
        {
            Title = popup.Title;
            Message = popup.Message;
            ButtonOne = popup.ButtonOne;
            ButtonTwo = popup.ButtonTwo;
            ButtonThree = popup.ButtonThree;
            CloseButton = popup.CloseButton;
            LoadingAnimation = popup.LoadingAnimation;
        }


        public override void OnBackKeyPressed()
        {
            // Back acts as the close button only while that button is active and interactable.
            if (CloseButton.gameObject.GetActive() && CloseButton.IsInteractable())
                OnCloseButtonClick();
        }

        /// <summary>
        /// Button one is "No" and button two is "Yes". With both types left as None, OnActivate
        /// styles No as Negative and Yes as Positive. Any of the three callbacks may be null.
        /// </summary>
        public static Confirmation GetNotificationEnablePopupConfig(string titleKey, string messageKey, Action YesButtonClick = null, Action NoButtonClick = null, Action CloseButtonClick = null)
        {
            Confirmation confirmation = new Confirmation();
            confirmation.Title = LocalizationManager.Instance.GetText(titleKey);
            confirmation.Message = LocalizationManager.Instance.GetText(messageKey);
            confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_NC_NO");
            confirmation.ButtonOneClickAction = NoButtonClick;
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_NC_YES");
            confirmation.ButtonTwoClickAction = YesButtonClick;
            confirmation.CloseButtonClickAction = CloseButtonClick;
            confirmation.ShowLoadingAnimation = false;
            confirmation.DisablePopButtonOne = false;
            confirmation.DisablePopButtonTwo = false;
            confirmation.DisablePopButtonThree = false;

            return confirmation;
        }
    }
}
