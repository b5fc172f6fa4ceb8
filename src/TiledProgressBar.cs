/*
 * Shows "min/max" text and widens a bar to that fraction of its container's width. The bar is
 * anchored to the left edge, and any layout group on the container is removed. The width is set
 * after the end of the frame, once the container's size has settled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	 public class TiledProgressBar : MonoBehaviour
	 {
		  public DragonFireText progress;
		  public UnityEngine.UI.Image progressBar;

		public void Init(
			int min,
			int max)
		{
			progress.Text = min+"/"+max;
			// Example: Init(3, 4) shows "3/4" and fills 75%; with max 0 the ratio becomes infinity
			// or NaN.
			var r = (float) min/(float) max;
			 SetFillBar(r);
		} //Init()


		void SetFillBar(float percentCompleted)
		{
			// Each call starts a new coroutine, so calls made close together run side by side.
			StartCoroutine(SetFillBarCoroutine(percentCompleted));
		}

		IEnumerator SetFillBarCoroutine(float percentCompleted)
		{
			var progressBarRT = progressBar.GetComponent<RectTransform>();

			progressBarRT.anchorMin = new Vector2(0, 0);
			progressBarRT.anchorMax = new Vector2(0, 1);
			progressBarRT.pivot = new Vector2(0, 0.5f);

			var progressBarContainerRT = progressBar.transform.parent.GetComponent<RectTransform>();
			var parentGroup = progressBarContainerRT.GetComponent<LayoutGroup>();
			if(parentGroup != null) {
				// Removed so the layout group cannot resize the bar.
				Destroy(parentGroup);
			}

			// Waiting lets the removal and the layout pass finish before the container width is
			// read.
			yield return new WaitForEndOfFrame();

			var sizeDelta = progressBarRT.sizeDelta;
			sizeDelta.x = progressBarContainerRT.rect.width * percentCompleted;
			progressBarRT.sizeDelta = sizeDelta;
		}
	}
}
