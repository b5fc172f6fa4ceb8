/*
 * Tints an Image white while its Toggle is on and black otherwise, whenever TabSelected is
 * invoked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
public class TabColorHandler : MonoBehaviour {

	public Image Image;
	public Toggle Toggle;

	public void TabSelected(){
		Image.color = !Toggle.isOn ? Color.black : Color.white;
	}
}
}
