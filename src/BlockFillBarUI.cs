using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class BlockFillBarUI : MonoBehaviour {
		public RectTransform fill;
		public Sprite full;
		public Sprite empty;
		[SerializeField] Image[] fillBars;

		void Awake() {
			FindBars();
		}

		/// <summary>
		/// Fill bar with blocks.
		/// </summary>
		/// <param name="fill">Level of blocks in the bar</param>
		public void Fill( int fill ) {
			// Lights the first fill blocks: fill 3 on five bars gives three full, two empty. Zero
			// or negative empties all; values above the count fill all.
			for ( var i = 0; i < fillBars.Length; i++ )
				fillBars[i].sprite = i >= fill ? empty : full;
		}

		[ContextMenu( "Get bars objects" )]
		private void FindBars() {
			// Collects the child images of fill without fill's own image, in hierarchy order,
			// which sets block order.
			fillBars = fill.gameObject.GetComponentsInChildrenWithoutParent<Image>();
		}
	}
}
