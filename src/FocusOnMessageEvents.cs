using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Moves the camera for the sequences that ask by message: "FocusInUnitOptions" zooms on a unit
	/// and answers "FocusInCompleted"; "FocusOutUnitOnlyOptions" and "FocusOutUnit" zoom back out
	/// and answer "FocusOutCompleted".
	/// </summary>
	[RequireComponent(typeof(CameraFocus))]
	public class FocusOnMessageEvents : MonoBehaviour, ICameraFocusClient
	{
		CameraFocus cameraFocus;

		void OnEnable()
		{
			cameraFocus = GetComponent<CameraFocus>();
			Messenger<FocusInOptions>.AddListener("FocusInUnitOptions", FocusInUnit);
			Messenger<FocusInOptions>.AddListener("FocusOutUnitOnlyOptions", FocusOutUnit);
			Messenger.AddListener("FocusOutUnit", FocusOut);
		}

		void OnDisable()
		{
			Messenger<FocusInOptions>.RemoveListener("FocusInUnitOptions", FocusInUnit);
			Messenger<FocusInOptions>.RemoveListener("FocusOutUnitOnlyOptions", FocusOutUnit);
			Messenger.RemoveListener("FocusOutUnit", FocusOut);
		}

		void FocusInUnit(FocusInOptions options)
		{
			cameraFocus.DoZoomIn(options, this);
		}

		void FocusOutUnit(FocusInOptions options)
		{
			cameraFocus.DoZoomOut(options, this);
		}

		void FocusOut()
		{
			cameraFocus.DoZoomOut(this);
		}

		public void OnCameraZoomInComplete()
		{
			Messenger.Broadcast("FocusInCompleted");
		}

		public void OnCameraZoomOutComplete()
		{
			Messenger.Broadcast("FocusOutCompleted");
		}
	}
}
