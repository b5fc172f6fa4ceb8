/*
 * Empty marker component for the star prefab that star containers instantiate and animate.
 */
using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
public class PVPRankStar : MonoBehaviour {

}
}
