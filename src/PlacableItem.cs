/*
 * A placeable object that sizes its footprint from its BoxCollider; Place moves it and notifies
 * subscribers of the static OnPlacedItem delegate.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
public class PlacableItem : MonoBehaviour {

    public static PlacedItemDelegate OnPlacedItem;
    public delegate void PlacedItemDelegate(PlacableItem item);

    BoxCollider boxColider;
    public Dimension dimension;

	// Use this for initialization
	void Start () {
        boxColider = GetComponent<BoxCollider>();
        // Uses full collider widths truncated to int, so extents of 1.5 by 0.75 give 3 by 1.
        dimension.SetDimension( (int)(boxColider.bounds.extents.x * 2 ), (int)(boxColider.bounds.extents.z * 2) );
	}

    public void Place(Vector3 position)
    {
        transform.position = position;
        OnPlacedItem(this);
    }
}
}
