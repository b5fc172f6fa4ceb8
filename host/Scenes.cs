using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	/// <summary>
	/// The scene builders: each creates the objects its scene holds, with the fields its
	/// inspector sets, in the plainest form. Art is a blank placeholder.
	/// </summary>
	public static partial class Scenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("SplashScene", BuildSplashScene);
		}

		private static GameObject Canvas(string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.AddComponent<Canvas>();
			go.AddComponent<CanvasScaler>();
			go.AddComponent<GraphicRaycaster>();
			((RectTransform)go.transform).sizeDelta = new Vector2(1080f, 1920f);
			return go;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		private static Image Picture(GameObject parent, string name)
		{
			Image image = Child(parent, name).AddComponent<Image>();
			image.sprite = Resources.Load<Sprite>(name);
			return image;
		}

		private static void BuildSplashScene()
		{
			GameObject canvas = Canvas("SplashCanvas");
			SplashSceneManager splash = canvas.AddComponent<SplashSceneManager>();
			splash.logos = new[]
			{
				new SplashSceneManager.LogoTransition { obj = Picture(canvas, "PublisherLogo").gameObject, fadeTime = 0.5, totalTime = 2.0 },
				new SplashSceneManager.LogoTransition { obj = Picture(canvas, "StudioLogo").gameObject, fadeTime = 0.5, totalTime = 2.0 },
			};
			foreach (SplashSceneManager.LogoTransition logo in splash.logos)
			{
				logo.obj.SetActive(false);
			}
		}
	}
}
