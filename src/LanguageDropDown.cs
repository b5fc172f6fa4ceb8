/*
 * A Dropdown that resizes its list to fit the items after the base class opens it, and puts the
 * list on the layer of the dropdown's canvas and on the "UI" sorting layer. It builds the click
 * blocker on the canvas returned by RootCanvas(), and destroys the item objects when the blocker
 * is removed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
  public class LanguageDropDown : Dropdown
  {
    public override void OnPointerClick( PointerEventData eventData )
    {
      base.OnPointerClick( eventData );
      UpdateDropDownListSize();
    }

    private void UpdateDropDownListSize()
    {
      Transform dropDownList = transform.Find( "Dropdown List" );
      if( dropDownList != null )
      {
        RectTransform ddlRectTransform = dropDownList.GetComponent<RectTransform>();
        Vector2 ddlSize = new Vector2();
        ddlSize = ddlRectTransform.rect.size;

        DragonFireDropDownItem[] dropDownItems = GetComponentsInChildren<DragonFireDropDownItem>();
        // The height is one item's height times the item count plus one, so 5 items of 30 units
        // give 180; with no items the current height stays.
        ddlSize.y = ( dropDownItems != null && dropDownItems.Length > 0 ) ? dropDownItems[0].GetComponent<RectTransform>().rect.size.y * ( dropDownItems.Length + 1 ) : ddlSize.y;
        ddlRectTransform.SetSize( ddlSize );

        Canvas dropDownListCanvas = dropDownList.GetComponent<Canvas>();
        Canvas rootCanvas = dropDownList.transform.parent.GetComponentInParent<Canvas>();
        // The list canvas takes the layer of the nearest canvas on or above the dropdown so that
        // it renders with the rest of that UI.
        dropDownListCanvas.gameObject.layer = rootCanvas.gameObject.layer;
        dropDownList.GetComponentInParent<Canvas>().sortingLayerName = "UI";
      }
    }

    protected override GameObject CreateBlocker( Canvas rootCanvas )
    {
      GameObject blocker = base.CreateBlocker( rootCanvas.transform.RootCanvas() );
      Canvas blockerCanvas = blocker.GetComponent<Canvas>();
      if( blockerCanvas != null )
        blockerCanvas.sortingLayerName = "UI";
      return blocker;
    }

    protected override void DestroyBlocker( GameObject blocker )
    {
      base.DestroyBlocker( blocker );
      DeleteDropDownItems();
    }

    private void DeleteDropDownItems()
    {
      //Destroys the drop down items.
      DragonFireDropDownItem[] items = GetComponentsInChildren<DragonFireDropDownItem>();
      foreach( DragonFireDropDownItem item in items )
        Destroy( item.gameObject );
    }
  }
}
