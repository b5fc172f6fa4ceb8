using UnityEngine;
 
using UnityEngine.EventSystems;
 
 namespace PrivoTro.DragonFire
 {
	 /// <summary>
	 /// Forwards drag callbacks to target, so an element lying on top can still drive, for example,
	 /// a scroll view behind it; target must be set or each callback throws.
	 /// </summary>
	 [RequireComponent(typeof(RectTransform))]    // Must be on a gameobject with a RectTransform.  We check this in the editor.
	 public class RedirectDragEvents :  MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {
		    // The callbacks here will be redirected to 'target'
		    public RectTransform target;
             
		    // Begin Dragging
		    public void OnBeginDrag(PointerEventData eventData)
		    {
			    // Execute only reaches handlers on target itself, not on its parents.
			    ExecuteEvents.Execute<IBeginDragHandler>(target.gameObject, eventData, ExecuteEvents.beginDragHandler);
		    }
             
		    // Dragging
		    public void OnDrag(PointerEventData eventData)
		    {
			    ExecuteEvents.Execute<IDragHandler>(target.gameObject, eventData, ExecuteEvents.dragHandler);  
		    }
             
		    // End Dragging
		    public void OnEndDrag(PointerEventData eventData)
		    {
			    ExecuteEvents.Execute<IEndDragHandler>(target.gameObject, eventData, ExecuteEvents.endDragHandler);
		    }
 	 }
 }
