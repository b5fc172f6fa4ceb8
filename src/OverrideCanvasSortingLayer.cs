/*
 * On Start, copies the configured sorting layer name onto a Canvas on the same GameObject, if one
 * is present.
 */
using UnityEngine;

public class OverrideCanvasSortingLayer : MonoBehaviour {

    public string sortingLayerName;

    void Start() {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null) {
            canvas.sortingLayerName = sortingLayerName;
        }
    }
}
