/*
 * Component that switches a group of images and texts between named color presets. Update applies
 * the state field whenever it differs from the last applied index, and SetNamedState sets it by
 * name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

public class StatefulUIElement : MonoBehaviour {

	[Serializable]
	public class StateElement
	{
		public enum Type
		{
			ImageColor,
			TextColor
		}

		public Type type;
		public Image targetImage;
		public DragonFireText targetText;
		public Color color;

		/// <summary>
		/// The enum value picks which target gets the color; the other target is not used.
		/// </summary>
		public void Activate()
		{
			switch (type)
			{
			case Type.ImageColor:
				targetImage.color = color;
				break;
			case Type.TextColor:
				targetText.Color = color;
				break;
			}
		}
	}
	
	[Serializable]
	public class ButtonState
	{
		public string name;
		public StateElement[] elements;
	}
	
	public ButtonState[] states;
	
	public int state;

	/// <summary>
	/// It starts at 0, so a state of 0 set before the first frame is not applied by Update.
	/// </summary>
	private int activeState;

	void Update()
	{
		if(state != activeState)
		{
			SetState(state);
		}
	}
	
	public void SetNamedState(string name)
	{
		// The first preset whose name matches is used.
		int i = 0;
		foreach(ButtonState s in states)
		{
			if(s.name.Equals(name))
			{
				SetState(i);
				return;
			}
			++i;
		}
        Debug.LogWarning("Did not find named state '" + name + "' in " + this);
	}
	
	private void SetState(int _state)
	{
		// Both fields are set together so that Update sees no difference and does not apply the
		// state again.
		this.state = this.activeState = _state;
		foreach(StateElement element in states[this.state].elements)
		{
			Debug.Log("Activate element "+element+" of "+this.state);
			element.Activate();
		}
	}
}
