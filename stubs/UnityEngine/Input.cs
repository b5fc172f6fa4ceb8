// Stand-in for the engine's Input and on-screen keyboard: no key is held unless the host presses one; the keyboard opens, takes the line the player types and closes when it is confirmed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public static class Input
	{
		private static readonly Dictionary<KeyCode, int> pressedAt = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<KeyCode, int> releasedAt = new Dictionary<KeyCode, int>();

		/// Where the last touch was, in pixels from the bottom left; the host's touches move it.
		public static Vector3 mousePosition { get; internal set; }

		/// The device lies still with no accelerometer reading, as in the editor.
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static bool multiTouchEnabled { get; set; } = true;

		/// The host's hook, between frames: holds a key down from the next frame, or lets it go
		/// there.
		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && !pressedAt.ContainsKey(key))
			{
				pressedAt[key] = Time.frameCount + 1;
			}
			else if (!down && pressedAt.Remove(key))
			{
				releasedAt[key] = Time.frameCount + 1;
			}
		}

		internal static void Reset()
		{
			pressedAt.Clear();
			releasedAt.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return pressedAt.ContainsKey(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return pressedAt.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			int frame;
			return releasedAt.TryGetValue(key, out frame) && frame == Time.frameCount;
		}
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class TouchScreenKeyboard
	{
		private TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static bool isSupported { get { return true; } }

		/// The keyboard on the screen until the player confirms its text: the host's typed line
		/// goes into it.
		public static TouchScreenKeyboard current { get; internal set; }

		public string text { get; set; }

		/// Set when the player confirms the text.
		public bool done { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
		{
			current = new TouchScreenKeyboard(text ?? "");
			return current;
		}

		/// The player types the line and confirms it; the keyboard closes.
		public void Type(string line)
		{
			text = line;
			done = true;
			if (current == this)
			{
				current = null;
			}
		}
	}
}
