/*
 * Keeps the camera's visible width fixed: orthographic size is half the view height, so dividing
 * by aspect ratio holds width at twice originalOrthographicScale, also in edit mode.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class OrthographicCameraHorizontalScaler : MonoBehaviour
{
    public float originalOrthographicScale;

    Camera targetCamera;

    void Start()
    {
        targetCamera = GetComponent<Camera>();
    }

    void Update()
    {
        float currentScreenAspectRatio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
        targetCamera.orthographicSize = originalOrthographicScale / currentScreenAspectRatio;
    }
}
