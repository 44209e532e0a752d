/*
 * Camera image effect that passes each rendered frame through a material built in Awake from a
 * shader found by name, with sharpness and offset sent as the shader floats _Strength and _Offset.
 * When either value is below 0.01, the frame is copied through unchanged.
 */
using System;
using UnityEngine;

namespace GarveTec.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Image Effects/GarveTec/Sharpen Filter")]
    public class SharpenFilter : MonoBehaviour
    {
        [Range(0f, 10f)]
        public float sharpness = 1f;

        [Range(0f, 2f)]
        public float offset = 1f;

        private Material _material;

        private void Awake()
        {
            // OnRenderImage uses this material without a null check, so Awake has to run first.
            _material = new Material(Shader.Find("GarveTec/SharpenFilterShader"));
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // A near-zero sharpness or offset skips the shader pass, so no material work is done
            // for that frame.
            if(sharpness < 0.01f || offset < 0.01f)
            {
                Graphics.Blit(source, destination);
                return;
            }

            _material.SetFloat("_Strength", sharpness);
            _material.SetFloat("_Offset", offset);
            Graphics.Blit(source, destination, _material);
        }
    }
}
