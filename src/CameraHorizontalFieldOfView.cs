using UnityEngine;

namespace PrivoTro.DragonFire
{

/// <summary>
/// This script will set a Camera's field of view based on a set horizontal FOV value.
/// 
/// Useful when using a camera component that doesn't maintain its horizontal FOV as aspect ratio changes. :P
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraHorizontalFieldOfView : MonoBehaviour
{
	/// <summary>
	/// The desired horizontal field of view angle.
	/// In degrees.
	/// </summary>
	public float desiredHorizontalFov;

	private Camera cam;

	private void Awake()
	{
		cam = GetComponent<Camera>();

		// A zero or negative value takes the camera's current field of view as the horizontal
		// target.
		if( desiredHorizontalFov <= 0 )
		{
			desiredHorizontalFov = cam.fieldOfView;
		}
		
		// Set the camera's FOV to match,
		// taking aspect ratio into account.
		cam.fieldOfView = CalculateHorizontalFieldOfView(desiredHorizontalFov, cam.aspect);
	}
	
	public void UpdateVerticalFOV()
	{
		// Values below one degree are ignored, leaving the camera unchanged.
		if( desiredHorizontalFov < 1 )
		{
			return;
		}

		if( cam == null )
		{
			cam = GetComponent<Camera>();
		}

		if( cam != null )
		{
			// Set the camera's FOV to match,
			// taking aspect ratio into account.
			cam.fieldOfView = CalculateHorizontalFieldOfView(desiredHorizontalFov, cam.aspect);
		}
	}
	
	/// <summary>
	/// returns vertical FOV as degrees
	/// </summary>
	public static float CalculateHorizontalFieldOfView(float desiredHorizontalFov, float aspectRation)
	{
		// vertical = 2·atan(tan(h/2)/aspect); for example h = 90° at 16:9 gives about 58.7°. The
		// aspect ratio must be nonzero.
		return 2 * Mathf.Rad2Deg * Mathf.Atan( Mathf.Tan(desiredHorizontalFov * Mathf.Deg2Rad/2) / aspectRation );
	}
}

}
