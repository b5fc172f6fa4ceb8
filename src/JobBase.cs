/*
 * Base class for queued jobs that run as coroutines, with helpers that show popups without
 * stacking them on top of each other. Each helper first waits until no message, confirmation or
 * error popup is topmost, then opens its popup and records the topmost state in lastOpenedState.
 * ShowAsyncMessagePopup leaves its popup open, so it must be paired with a later
 * CloseAsyncMessagePopup.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public abstract class JobBase
    {
        protected MenuState lastOpenedState;

        public abstract IEnumerator Run();
        public virtual void Init()
        {
            Debug.Log("Initialize job " + this);
        }
        public virtual void Cleanup()
        {
            Debug.Log("Cleanup job " + this);
        }
        protected IEnumerator ShowMessagePopup(string message)
        {
            yield return WaitWhilePopup();

            UserConfirmationPopup.Confirmation config = new UserConfirmationPopup.Confirmation();
            config.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
            config.Message = message;
            
            yield return UIUtils.ShowUserConfirmationPopup(config);
            // The new popup is taken to be topmost once the show call completes, so it is read
            // here and then waited on until the player closes it.
            lastOpenedState = MenuManager.instance.GetTopmostState();
            yield return lastOpenedState.YieldUntilClosed();
        }

        protected IEnumerator ShowErrorPopup(string message)
        {
            yield return WaitWhilePopup();

            ErrorScenePopup.ErrorConfig errorConfig = null;
            // A DF_ prefix marks a localization key, which is passed straight into the config. Any
            // other text is shown verbatim as the description under a generic OK config.
            if (message.StartsWith("DF_"))
            {
                errorConfig = ErrorScenePopup.GetConnectionErrorConfig(message, true, "DF_COMMON_OK");
            }
            else
            {
                errorConfig = ErrorScenePopup.GetConnectionErrorConfig("DF_COMMON_OK", true, "DF_COMMON_OK");
                errorConfig.description = message;
            }

            yield return UIUtils.ShowErrorPopup(errorConfig);
            lastOpenedState = MenuManager.instance.GetTopmostState();
            yield return lastOpenedState.YieldUntilClosed();
        }

        protected IEnumerator ShowAsyncMessagePopup(string message)
        {
            // Cleared first so that a CloseAsyncMessagePopup waiting on this popup keeps spinning,
            // instead of popping a stale state.
            lastOpenedState = null;
            yield return WaitWhilePopup();

            UserConfirmationPopup.Confirmation config = new UserConfirmationPopup.Confirmation();
            config.Message = message;
            // The player cannot dismiss this popup; only CloseAsyncMessagePopup removes it. This
            // method returns without waiting for it to close.
            config.DisableCloseButton = true;

            yield return UIUtils.ShowUserConfirmationPopup(config);
            lastOpenedState = MenuManager.instance.GetTopmostState();
        }

        protected CustomYieldInstruction WaitWhilePopup()
        {
            // WaitWhile re-evaluates the predicate each frame, so the wait ends on the first frame
            // the topmost state is none of the three popup types.
            return new WaitWhile(() =>
            {
                MenuState topmost = MenuManager.instance.GetTopmostState();
                if (topmost is MessagePopup ||
                    topmost is UserConfirmationPopup ||
                    topmost is ErrorScenePopup)
                {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Spins until the popup recorded in lastOpenedState is a confirmation or error popup, then
        /// pops that popup.
        /// </summary>
        protected IEnumerator CloseAsyncMessagePopup()
        {
            while (!(lastOpenedState is UserConfirmationPopup || lastOpenedState is ErrorScenePopup))
            {
                yield return null;
            }
            lastOpenedState.Pop();
        }
    }
}
