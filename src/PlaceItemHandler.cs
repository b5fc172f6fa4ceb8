/*
 * A clickable trigger, hidden at Start, that broadcasts its serialized itemToPlace through the
 * static OnBeginPlacingItem delegate when clicked and then deactivates itself; ItemReceivedToPlace
 * swaps in a new item and shows the trigger again.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
public class PlaceItemHandler : PassEventsBehaviour {

    public static PlacingItemDelegate OnBeginPlacingItem;
    public static PlacingItemDelegate OnEndPlacingItem;
    public delegate void PlacingItemDelegate(PlacableItem item);

    [SerializeField]
    private PlacableItem itemToPlace;

    void Start()
    {
        gameObject.SetActive(false);
    }

    private void ItemReceivedToPlace( PlacableItem item )
    {
        itemToPlace = item;
        gameObject.SetActive( true );
    }

    public override void OnClicked()
    {
        if (OnBeginPlacingItem != null)
        {
            OnBeginPlacingItem(itemToPlace);
        }
        gameObject.SetActive( false );
    }
}
}
