using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Plays full screen movies through the device's media player, from the app's streaming assets,
	/// from a downloaded copy or streamed from a url. The player counts as active from a download's
	/// start until the device's player is done.
	/// </summary>
	public class DragonFireMovie
	{
		/// <summary>
		/// Where the device's player reads the movie from; sent to it as a number.
		/// </summary>
		public enum EType
		{
			STREAMINGASSETS,
			DOWNLOADED,
			STREAMING
		}

		/// <summary>
		/// How the device's player fits the movie to the screen; sent to it as a number.
		/// </summary>
		public enum DisplayType
		{
			PRESERVE_VIDEO_ASPECT
		}

		private bool downloading;

		public bool IsPlayerActive()
		{
			return downloading || NativeTools.Instance.IsMoviePlayerActive();
		}

		/// <summary>
		/// A url is downloaded once into the persistent data folder and the copy played; a plain
		/// path is played from the streaming assets. A failed download plays nothing.
		/// </summary>
		public void DownloadAndPlayMovie(string url)
		{
			if (!url.StartsWith("http"))
			{
				PlayMovie(url, false, EType.STREAMINGASSETS, true, DisplayType.PRESERVE_VIDEO_ASPECT);
				return;
			}

			string localPath = Path.Combine(Application.persistentDataPath, Path.GetFileName(url));
			if (File.Exists(localPath))
			{
				PlayMovie(localPath, false, EType.DOWNLOADED, true, DisplayType.PRESERVE_VIDEO_ASPECT);
				return;
			}

			downloading = true;
			UnityWebRequest request = UnityWebRequest.Get(url);
			request.SendWebRequest().completed += (AsyncOperation operation) =>
			{
				downloading = false;
				if (request.isNetworkError || request.isHttpError)
				{
					Debug.LogWarning("Movie download failed: " + request.error);
					return;
				}
				File.WriteAllBytes(localPath, request.downloadHandler.data);
				PlayMovie(localPath, false, EType.DOWNLOADED, true, DisplayType.PRESERVE_VIDEO_ASPECT);
			};
		}

		public void PlayMovie(string url, bool loop, EType type, bool skipOnInput, DisplayType displayType)
		{
			NativeTools.Instance.PlayMovie(url, loop, (int)type, skipOnInput, (int)displayType);
		}
	}
}
