using System.IO;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Renders objects and UI elements into sprites through an orthographic camera, and saves textures as PNG.
	/// </summary>
	public static class RenderUtils
	{
		/// <summary>
		/// Renders the character instance into a sprite textureWidth pixels wide, its height following the
		/// character's proportions, with the pivot at the character's origin. A plain character is first put
		/// into the state and facing; a hero keeps the pose and gear its caller set up.
		/// </summary>
		public static Sprite RenderToSprite(GameObject character, int textureWidth, Unit.State state, Direction direction, bool isHero)
		{
			if (!isHero)
			{
				character.GetComponent<CharacterAnimationHandler>().SetForceAnimation(state, direction, direction);
			}

			Bounds bounds = GetRendererBounds(character);
			int textureHeight = Mathf.Max(1, Mathf.CeilToInt(textureWidth * bounds.size.y / bounds.size.x));
			Vector3 origin = character.transform.position;
			Vector2 pivot = new Vector2((origin.x - bounds.min.x) / bounds.size.x, (origin.y - bounds.min.y) / bounds.size.y);

			GameObject cameraObject = new GameObject("RenderToSpriteCamera");
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.cullingMask = 1 << character.layer;
			Sprite sprite = Capture(camera, bounds.center, bounds.extents.y, textureWidth, textureHeight, pivot);
			Object.Destroy(cameraObject);
			return sprite;
		}

		/// <summary> The UI element at its own size (one pixel per unit of its rect), through its canvas's camera.</summary>
		public static Sprite RenderToSprite(RectTransform rectTransform)
		{
			Rect rect = rectTransform.rect;
			return CaptureRect(rectTransform, Mathf.RoundToInt(rect.width), Mathf.RoundToInt(rect.height));
		}

		/// <summary> The UI element as it is on screen now, at the pixel size it covers there.</summary>
		public static Sprite RenderToSpriteInplace(RectTransform rectTransform)
		{
			Vector2 size = rectTransform.InScreenSpaceRect().size * rectTransform.RootCanvas().scaleFactor;
			return CaptureRect(rectTransform, Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y));
		}

		/// <summary> A size x size picture of the bounds, centred, through the given camera; the camera is left as it was.</summary>
		public static Sprite CaptureFrame(Camera camera, int size, Bounds bounds)
		{
			return Capture(camera, bounds.center, Mathf.Max(bounds.extents.x, bounds.extents.y), size, size, new Vector2(0.5f, 0.5f));
		}

		public static void SaveToFile(string path, Texture2D texture)
		{
			File.WriteAllBytes(path, texture.EncodeToPNG());
		}

		private static Sprite CaptureRect(RectTransform rectTransform, int width, int height)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			Vector3 center = (corners[0] + corners[2]) * 0.5f;
			float halfHeight = (corners[1] - corners[0]).magnitude * 0.5f;
			Camera camera = rectTransform.RootCanvas().worldCamera;
			return Capture(camera, center, halfHeight, Mathf.Max(1, width), Mathf.Max(1, height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>
		/// Renders width x height pixels around center, halfHeight world units above and below it, with the
		/// camera moved back from center along its own view direction to mid clip range; its settings are restored.
		/// </summary>
		private static Sprite Capture(Camera camera, Vector3 center, float halfHeight, int width, int height, Vector2 pivot)
		{
			Transform cameraTransform = camera.transform;
			Vector3 position = cameraTransform.position;
			bool orthographic = camera.orthographic;
			float orthographicSize = camera.orthographicSize;
			RenderTexture target = camera.targetTexture;
			RenderTexture active = RenderTexture.active;

			cameraTransform.position = center - cameraTransform.forward * ((camera.nearClipPlane + camera.farClipPlane) * 0.5f);
			camera.orthographic = true;
			camera.orthographicSize = halfHeight;
			RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);
			camera.targetTexture = renderTexture;
			camera.Render();

			RenderTexture.active = renderTexture;
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
			texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			texture.Apply();

			RenderTexture.active = active;
			camera.targetTexture = target;
			camera.orthographic = orthographic;
			camera.orthographicSize = orthographicSize;
			cameraTransform.position = position;
			RenderTexture.ReleaseTemporary(renderTexture);
			return Sprite.Create(texture, new Rect(0, 0, width, height), pivot);
		}

		private static Bounds GetRendererBounds(GameObject gameObject)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			if (renderers.Length == 0)
			{
				return new Bounds(gameObject.transform.position, Vector3.zero);
			}
			Vector3 min = renderers[0].bounds.min, max = renderers[0].bounds.max;
			foreach (Renderer renderer in renderers)
			{
				Bounds b = renderer.bounds;
				min = new Vector3(Mathf.Min(min.x, b.min.x), Mathf.Min(min.y, b.min.y), Mathf.Min(min.z, b.min.z));
				max = new Vector3(Mathf.Max(max.x, b.max.x), Mathf.Max(max.y, b.max.y), Mathf.Max(max.z, b.max.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
