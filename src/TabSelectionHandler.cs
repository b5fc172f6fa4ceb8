/*
 * One tab in a radio-style group. It registers with its group in Awake and applies its initial
 * isOn in Start. A pointer down cancels outfit drags and selects the tab. Selecting deselects
 * every other selected tab in the group and swaps this tab's tint and background sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace PrivoTro.DragonFire {
public class TabSelectionHandler : MonoBehaviour, IPointerDownHandler {

	public bool isOn;

	public TabSelectionHandlerGroup group;
	public string sfxSelected;
	public Color imageTintSelected;
	public Color imageTintDeselected;
	public Sprite selectedBgrSprite;
	public Sprite deselectedBgrSprite;
	public Image image;
	public Image bgr;
	public UnityEvent onSelected;

	void Awake() {
		group.RegisterTabSelectionHandler(this);
	}

	public void OnPointerDown (PointerEventData eventData) {
		OutfitUI.Instance.CancelDrags();
		Select();
	}

	void Start() {
		if (isOn) {
			// With isOn already true, Select skips the sound and onSelected and only applies
			// visuals and clears other tabs.
			Select();
		} else {
			Unselect();
		}
	}

	public void Select() {
		// The sound and onSelected fire only on the off-to-on transition; reselecting just
		// refreshes the visuals.
		if (!isOn) {
			isOn = true;
			GetComponent<SoundPlayer>().PlaySoundEvent(sfxSelected);
			onSelected.Invoke();
		}
		foreach(TabSelectionHandler tab in group.tabs)
		{
			if(tab.isOn && tab != this)
			{
				// Unselect changes state and visuals only, raising no event or sound.
				tab.Unselect();
			}
		}
		image.color = imageTintSelected;
		bgr.sprite = selectedBgrSprite;
	}

	private void Unselect() {
		isOn = false;
		image.color = imageTintDeselected;
		bgr.sprite = deselectedBgrSprite;
	}
}
}
