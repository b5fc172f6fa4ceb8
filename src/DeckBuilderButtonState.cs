/*
 * Base class for deck builder buttons. It sets the button's interactable state from IsInteractable
 * once at Start and again whenever a new deck is created or the active deck changes. Subclasses
 * override only IsInteractable.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public abstract class DeckBuilderButtonState : MonoBehaviour
  {
    protected DragonFireButton _button;

    /// <summary>
    /// Looked up on first use and then cached.
    /// </summary>
    protected DragonFireButton button
    {
      get
      {
        if (_button == null)
        {
          _button = GetComponent<DragonFireButton>();
        }
        return _button;
      }
    }

    private void Start()
    {
      Messenger.AddListener("NewDeckCreated", UpdateState);
      Messenger.AddListener("ActiveDeckModified", UpdateState);
      UpdateState();
    }

    private void UpdateState()
    {
      button.SetInteractable(IsInteractable());
    }

    protected virtual bool IsInteractable()
    {
      return true;
    }

    private void OnDestroy()
    {
      // Removing the listeners stops later broadcasts from calling UpdateState on a destroyed
      // button.
      Messenger.RemoveListener("NewDeckCreated", UpdateState);
      Messenger.RemoveListener("ActiveDeckModified", UpdateState);
    }
  }
}
