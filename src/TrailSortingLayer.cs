/*
 * Copies the inspector's sorting layer name and order onto the TrailRenderer at start, so the
 * trail draws in a chosen sorting layer.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailSortingLayer : MonoBehaviour {
	public int sortingOrder;
	public string sortingLayerName = "default";
	
	void Start () {
		var trail = GetComponent<TrailRenderer>();
		trail.sortingLayerName = sortingLayerName;
		trail.sortingOrder = sortingOrder;
	}
}
