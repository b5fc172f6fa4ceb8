/*
 * Drives the shader of a card image for the layered, tilting look. SetFoiled must run first: it
 * stores the image, the shader property ids and the depth vectors, then picks a keyword variant or
 * the flat shader. LateUpdate reads mat, which needs the stored image. Each frame it pushes alpha
 * and, when layered, the card axes and camera offset. SetViewRotation tilts that offset from the
 * outside.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class CardLayers : MonoBehaviour
    {
		[SerializeField] private Vector3 cameraOffset = new Vector3(0, 0, 1000);
		private bool layered = false;
		private Vector4 foiledDepths0;
		private Vector4 foiledDepths1;
		private Image img;
		Material _mat;
		CanvasGroup _cg;

		Material mat{
		    get{
                if(_mat == null)
                {
                    // The material is cloned on first use, so per-card values do not change a
                    // material that other images share.
                    var newMaterial = Instantiate(img.material);
                    img.material = newMaterial;
                    _mat = img.materialForRendering;
                }
		        return _mat;
		    }
		}

		float alpha{
            get{
                // The lookup repeats each frame while no CanvasGroup is found, and alpha then
                // counts as 1.
                if(_cg == null)
                {
                    _cg = GetComponentInParent<CanvasGroup>();
                }
                if(_cg != null)
                {
                    return _cg.alpha;
                }
                return 1;
            }
		}
        int suid;
        int svid;
        int nid;

		public void SetFoiled(Image img, bool foiled)
		{
			suid = Shader.PropertyToID("_U");
			svid = Shader.PropertyToID("_V");
			nid = Shader.PropertyToID("_ScaledNormal");

			this.img    = img;
			layered     = foiled;
			// Depths are read at call time and then written back every frame in LateUpdate.
			foiledDepths0 = img.material.GetVector("_Depths0");
			foiledDepths1 = img.material.GetVector("_Depths1");

			if (foiled)
			{
				SetFoiledVariant();
			}
			else
			{
				Set2DShader();
			}
		}

		void Set2DShader()
		{
			mat.shader = Shader.Find("Unlit/CardShader2d");
		}

		void SetFoiledVariant()
		{
			// The keyword is built from the layer count, for example "CARD_LAYER_COUNT_3" for 3
			// layers.
			img.material.EnableKeyword("CARD_LAYER_COUNT_" + img.material.GetInt("_NLayers").ToString());
		}

		void LateUpdate()
		{
            if(mat != null)
            {
                if(layered)
                {
                    mat.SetVector("_Depths0", foiledDepths0);
                    mat.SetVector("_Depths1", foiledDepths1);
                    mat.SetVector(suid, transform.right);
                    mat.SetVector(svid, transform.up);
                    mat.SetVector(nid, -transform.forward);
                    mat.SetVector("_CameraOffset", transform.position + cameraOffset);
                }
                mat.SetFloat("_Alpha", alpha);
            }
		}

		internal void SetViewRotation(float rotX, float rotY)
		{
			// The offset moves sideways by tan(angle) × depth: with z 1000 and rotY 10°, x becomes
			// about 176.3.
			cameraOffset.x = Mathf.Tan(Mathf.Deg2Rad*rotY)*cameraOffset.z;
			cameraOffset.y = Mathf.Tan(Mathf.Deg2Rad*rotX)*cameraOffset.z;
		}
    }
}
