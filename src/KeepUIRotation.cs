using UnityEngine;

/// <summary>
/// Keeps the rotation of the component as identity.
/// </summary>
public class KeepUIRotation : MonoBehaviour
{
	Transform cachedTransform;



	void Start()
	{
		cachedTransform = GetComponent<Transform>();
	}
	
	/// <summary>
	/// Runs after Update, so the world rotation stays identity even when the parent rotates.
	/// </summary>
	void LateUpdate()
	{
		cachedTransform.rotation = Quaternion.identity;
	}
}
