/*
 * A target spot for placed items. When placement begins, every spot stores the chosen item, shows
 * itself, and turns green if the item's footprint area equals its own or red if not. Clicking a
 * matching spot moves the item there, destroying any item already held, and the resulting
 * placed-item event hides all spots again.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
public class PlacableItemSpot : PassEventsBehaviour {

    public Dimension dimension;

    BoxCollider boxColider;
    Renderer meshRenderer;

    public bool isMatching;

    private PlacableItem selectedItem;
    private PlacableItem placedItem;

    public bool occupied;

    void Awake ()
    {
        // Subscribed in Awake and removed in OnDestroy, so disabled spots still receive both
        // static events.
        PlaceItemHandler.OnBeginPlacingItem += OnBeginPlacingItem;
        PlacableItem.OnPlacedItem += OnPlacedItem;
	}

	// Use this for initialization
	void Start () {
        boxColider = GetComponent<BoxCollider>();
        meshRenderer = GetComponent<MeshRenderer>();
        dimension.SetDimension((int)(boxColider.bounds.extents.x * 2), (int)(boxColider.bounds.extents.z * 2));
        ShowSpot( false );
	}

    public override void OnClicked()
    {
        if (isMatching)
        {
            if (!occupied)
            {
                PlaceItem();
            }
            else
            {
                SwapItem();
            }
        }
    }

    public void PlaceItem()
    {
        placedItem = selectedItem;
        placedItem.Place(transform.position);
        occupied = true;
    }

    public void SwapItem()
    {
        Destroy(placedItem.gameObject);
        PlaceItem();
    }

    public void OnBeginPlacingItem(PlacableItem item)
    {
        selectedItem = item;
        // Only areas are compared, so a 2 by 3 item matches a 3 by 2 or a 1 by 6 spot.
        isMatching = (item.dimension.area == dimension.area);
        ShowSpot( true );
        HighlighSpot(isMatching);
    }

    public void ShowSpot(bool show)
    {
        meshRenderer.gameObject.SetActive(show);
    }

    public void HighlighSpot( bool show )
    {
        meshRenderer.material.color = show ? Color.green : Color.red;
    }

    private void OnPlacedItem(PlacableItem item)
    {
        selectedItem = null;
        ShowSpot(false);
    }

    void OnDestroy()
    {
        PlaceItemHandler.OnBeginPlacingItem -= OnBeginPlacingItem;
        PlacableItem.OnPlacedItem -= OnPlacedItem;
    }
}
}
