using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DragonFireHost
{
	/// <summary>
	/// Writes what comes into view each frame: scenes as they load, texts, images that show a
	/// picture, and the buttons a player can press, also those the immediate-mode GUI draws.
	/// </summary>
	public sealed class ScreenPrinter
	{
		private readonly TextWriter output;
		/// <summary>
		/// The lines printed by the previous Print. A line is written only when it is new since
		/// then, so a text that stays on screen is written once, and again after it leaves and
		/// returns.
		/// </summary>
		private HashSet<string> shown = new HashSet<string>();

		public ScreenPrinter(TextWriter output)
		{
			this.output = output;
			SceneManager.sceneLoaded += (scene, mode) => output.WriteLine("== " + scene.name + (mode == LoadSceneMode.Additive ? " (over the scene)" : "") + " ==");
		}

		public void Print()
		{
			HashSet<string> now = new HashSet<string>();
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			{
				Text text = go.GetComponent<Text>();
				TMP_Text tmp = go.GetComponent<TMP_Text>();
				// When an object has both kinds of enabled text, the UI Text wins.
				string value = text != null && text.enabled ? text.text : tmp != null && tmp.enabled ? tmp.text : null;
				if (!string.IsNullOrEmpty(value))
				{
					Add(now, "text    " + value);
				}
				Image image = go.GetComponent<Image>();
				// Images on a Selectable are skipped, because the button line already names that
				// object.
				if (image != null && image.enabled && image.sprite != null && image.color.a > 0f && go.GetComponent<Selectable>() == null)
				{
					Add(now, "image   " + go.name);
				}
				Selectable button = (Selectable)go.GetComponent<Button>() ?? (Selectable)go.GetComponent<Toggle>() ?? go.GetComponent<InputField>();
				Graphic graphic = go.GetComponent<Graphic>();
				// && binds tighter than ||, so an object with TouchEventsBehaviour is always
				// listed, whatever its state.
				if (button != null && button.enabled && button.interactable && (graphic == null || graphic.enabled) && Touch.Reachable(go) || go.GetComponent<PrivoTro.DragonFire.TouchEventsBehaviour>() != null)
				{
					// Instantiated copies end in "(Clone)", so they are named by their parent
					// instead.
					Add(now, "button  " + (go.name.EndsWith("(Clone)") && go.transform.parent != null ? go.transform.parent.name : go.name));
				}
			}
			foreach (string drawn in EngineHost.guiDrawn)
			{
				// Each entry must be "kind text". Without a space, IndexOf gives -1 and Substring
				// throws.
				int space = drawn.IndexOf(' ');
				Add(now, drawn.Substring(0, space).PadRight(8) + drawn.Substring(space + 1));
			}
			shown = now;
		}

		private void Add(HashSet<string> now, string line)
		{
			if (now.Add(line) && !shown.Contains(line))
			{
				output.WriteLine(line);
			}
		}
	}
}
