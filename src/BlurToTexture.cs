/*
 * A camera image effect that renders one blurred frame into the blur controller's texture and then
 * turns itself off. The frame is downsampled, then run through a pair of blur passes per
 * iteration, each pair with a wider sample offset. The result is copied to the controller texture.
 * After that the controller's image is enabled, MenuManager.DisableNotRenderingCameras is called
 * and a "DoneRenderingToTexture" message is broadcast.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace PrivoTro.DragonFire
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class BlurToTexture : PostEffectsBase
    {
        public enum BlurType
        {
            StandardGauss = 0,
            SgxGauss = 1,
        }

        public BlurBackgroundController blurController;
        [Range(0, 2)]
        public int downsample = 1;

        [Range(0.0f, 10.0f)]
        public float blurSize = 3.0f;

        [Range(1, 4)]
        public int blurIterations = 2;

        public BlurType blurType = BlurType.StandardGauss;

        public Shader blurShader = null;
        private Material blurMaterial = null;

        public override bool CheckResources()
        {
            CheckSupport(false);

            blurMaterial = CheckShaderAndCreateMaterial(blurShader, blurMaterial);

            if (!isSupported)
                ReportAutoDisable();
            return isSupported;
        }

        public void OnDisable()
        {
            if (blurMaterial)
                DestroyImmediate(blurMaterial);
        }

        public void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Blur(source, destination);
        }

        public void Blur(RenderTexture source, RenderTexture destination)
        {

            if (blurController != null)
            {
                // When the shader or platform is not supported, the frame is copied to the
                // controller texture without blur.
                if (!CheckResources())
                {
                    Graphics.Blit(source, blurController.blurTexture);
                    return;
                }


                // Example: downsample 1 gives widthMod 0.5, so a blurSize of 3 becomes a sample
                // offset of 1.5, and a 1920x1080 source is blurred at 960x540.
                float widthMod = 1.0f / (1.0f * (1 << downsample));

                blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
                var rtW = source.width >> downsample;
                var rtH = source.height >> downsample;


                RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);

                Graphics.Blit(source, rt, blurMaterial, 0);

                // StandardGauss uses material passes 1 and 2 and SgxGauss passes 3 and 4. Pass 0
                // was used for the downsampling blit.
                var pass = (blurType == BlurType.StandardGauss) ? 0 : 2;

                for (int i = 0; i < blurIterations; i++)
                {
                    // The offset grows by 1 per iteration: with the numbers above it is 1.5, then
                    // 2.5 on the second iteration.
                    float iterationOffs = (i * 1.0f);
                    blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

                    RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                    rt2.filterMode = FilterMode.Bilinear;
                    Graphics.Blit(rt, rt2, blurMaterial, 1 + pass);
                    // Each previous texture is released once its successor is drawn, so only one
                    // temporary is held between passes.
                    RenderTexture.ReleaseTemporary(rt);
                    rt = rt2;

                    rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                    rt2.filterMode = FilterMode.Bilinear;
                    Graphics.Blit(rt, rt2, blurMaterial, 2 + pass);
                    RenderTexture.ReleaseTemporary(rt);
                    rt = rt2;
                }

                Graphics.Blit(rt, blurController.blurTexture);
                RenderTexture.ReleaseTemporary(rt);
                blurController.EnableImage();
                MenuManager.instance.DisableNotRenderingCameras();
                Messenger.Broadcast("DoneRenderingToTexture");
                // Disabling itself after one frame makes this a one-shot capture. Enabling the
                // component again takes another.
                this.enabled = false;
            }
        }


    }
}
