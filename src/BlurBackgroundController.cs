/*
 * Holds the canvas and raw image that show a blurred background texture. SetupCanvas puts the
 * canvas on a layer and camera and enables it. EnableImage shows the image once the blur has been
 * written, and DisableCanvas hides both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class BlurBackgroundController : MonoBehaviour
    {
        public RawImage image;
        public Canvas canvas;
        public bool blurEnabled => canvas.enabled;
        public RenderTexture blurTexture;

        public void SetupCanvas(Camera cam, int layer)
        {
            canvas.gameObject.MoveToLayer(layer);
            canvas.worldCamera = cam;
            canvas.enabled = true;
        }

        public void DisableCanvas()
        {
            canvas.enabled = false;
            image.enabled = false;
        }

        public void EnableImage()
        {
            image.enabled = true;
        }
    }
}
