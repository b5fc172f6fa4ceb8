/*
 * Keeps a number label upright and eases it toward full size and white while its index equals the
 * handler's CachedMana, and toward half size and gray otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotaryManaText : MonoBehaviour
{
    public Text text;
    public PrivoTro.DragonFire.ManaHandler manaHandler;

    Transform cachedTransform;
    int index;

    void Start()
    {
        cachedTransform = GetComponent<Transform>();
    }

    public void Setup( int _index )
    {
        index = _index;
        text.text = string.Empty + index;
    }

    void LateUpdate()
    {
        cachedTransform.rotation = Quaternion.identity;

        Vector3 newScale = ( index == manaHandler.CachedMana ) ? Vector3.one : new Vector3( 0.5f, 0.5f, 0.5f );
        Color newColor = ( index == manaHandler.CachedMana ) ? Color.white : Color.gray;

        // Each frame closes 20% of the remaining gap, so the easing speed depends on frame rate.
        cachedTransform.localScale = Vector3.Lerp( cachedTransform.localScale, newScale, 0.2f );
        text.color = Color.Lerp( text.color, newColor, 0.2f );
    }
}
