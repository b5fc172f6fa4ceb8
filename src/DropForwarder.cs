/*
 * Passes a UI drop event received on this object to the IDropHandler component found on the
 * forwardTo object, so a drop landing here is handled there. Nothing happens if the target or its
 * handler is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class DropForwarder : MonoBehaviour, IDropHandler
    {
        public GameObject forwardTo;                
        
        public void OnDrop(PointerEventData eventData)
        {
            Debug.Log("Drop forwarder got event");
            if (forwardTo != null)
            {
                IDropHandler dropHandler = forwardTo.GetComponent<IDropHandler>();
                if (dropHandler != null)
                {
                    dropHandler.OnDrop(eventData);
                }
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
