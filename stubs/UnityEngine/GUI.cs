// Stand-in for the engine's immediate-mode GUI and Gizmos: styles and state are kept, nothing is laid out; each frame's labels, buttons and toggles are recorded as drawn, and a button the host pressed by its text is clicked when next drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			normal = other.normal;
			onNormal = other.onNormal;
			onFocused = other.onFocused;
		}

		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public GUIStyleState onFocused { get; set; } = new GUIStyleState();

		public static implicit operator GUIStyle(string str)
		{
			return new GUIStyle { name = str };
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
	}

	public sealed class GUILayoutOption
	{
		internal readonly float width;
		internal readonly float height;

		internal GUILayoutOption(float width, float height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class GUI
	{
		private static GUISkin skinValue;

		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get { return skinValue ?? (skinValue = ScriptableObject.CreateInstance<GUISkin>()); } }
	}

	/// Controls return what the player left them at, unless the host pressed one by its text: a
	/// button is then clicked, a toggle flipped, a toolbar's tab chosen.
	public class GUILayout
	{
		/// What the last OnGUI pass drew: "text <label>" and "button <text>" lines.
		internal static List<string> drawn = new List<string>();
		internal static List<string> drawing = new List<string>();
		/// The text of the control the host pressed, until it is drawn.
		internal static string pressed;

		internal static void BeginFrame()
		{
			drawing = new List<string>();
		}

		internal static void EndFrame()
		{
			drawn = drawing;
		}

		private static bool Draw(string kind, string text)
		{
			drawing.Add(kind + " " + text);
			if (kind == "button" && pressed == text)
			{
				pressed = null;
				return true;
			}
			return false;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { Draw("text", text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Draw("text", text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return Draw("button", text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Draw("button", text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Draw("button", text) != value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Draw("button", text) != value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				if (Draw("button", texts[i]))
				{
					selected = i;
				}
			}
			return selected;
		}
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width, -1f); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(-1f, height); }
	}

	public class GUILayoutUtility
	{
		/// Nothing is laid out, so the last control's rect is empty.
		public static Rect GetLastRect() { return new Rect(0f, 0f, 0f, 0f); }
	}

	public class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireMesh(Mesh mesh, int submeshIndex, Vector3 position, Quaternion rotation) { }
	}
}
