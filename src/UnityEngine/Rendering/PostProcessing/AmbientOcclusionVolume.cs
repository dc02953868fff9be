/*
 * Exposes ambient-occlusion settings as a post-processing volume effect and copies them onto an
 * AmplifyOcclusionEffect component on the camera. The post-processing stack calls
 * IsEnabledAndSupported, and that call is used to push the current parameter values across. The
 * method always returns false, so the stack never runs the renderer, whose Render is empty. The
 * occlusion itself is left to the component found on the camera.
 */
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(AmbientOcclusionVolumeRenderer), PostProcessEvent.BeforeStack, "Mass/AmbientOcclusion", true)]
    public sealed class AmbientOcclusionVolume : PostProcessEffectSettings
    {
        #region Ambient Occlusion

        [Header("Ambient Occlusion")]
        [Range(0f, 1f)]
        public FloatParameter Intensity = new FloatParameter { value = 1f };
        public ColorParameter Tint = new ColorParameter { value = Color.black };
        [Range(0f, 16f)]
        public FloatParameter Radius = new FloatParameter { value = 1.0f };
        [Range(0f, 16f)]
        public FloatParameter PowerExponent = new FloatParameter { value = 1.8f };
        [Range(0f, 0.99f)]
        public FloatParameter Bias = new FloatParameter { value = 0.05f };

        [Header("Distance Fade")]
        public FloatParameter FadeStart = new FloatParameter { value = 100f };
        public FloatParameter FadeLength = new FloatParameter { value = 50f };
        [Range(0f, 1f)]
        public FloatParameter FadeToIntensity = new FloatParameter { value = 1f };
        [Range(0f, 16f)]
        public FloatParameter FadeToRadius = new FloatParameter { value = 1f };
        [Range(0f, 16f)]
        public FloatParameter FadeToPowerExponent = new FloatParameter { value = 1.8f };

        [Header("Bilateral Blur")]
        [Range(1f, 4f)]
        public IntParameter BlurRadius = new IntParameter { value = 2 };
        [Range(1f, 4f)]
        public IntParameter BlurPasses = new IntParameter { value = 1 };
        [Range(0f, 20f)]
        public FloatParameter BlurSharpness = new FloatParameter { value = 10f };

        #endregion

        /// <summary>
        /// The component found on the camera is cached here and not serialized with the profile.
        /// </summary>
        [NonSerialized]
        public AmplifyOcclusionEffect ambientOcclusion;

        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            // Values are pushed only when the stack asks while building its render list.
            if (!renderList)
            {
                return false;
            }

            if (ambientOcclusion == null)
            {
                ambientOcclusion = context.camera.GetComponent<AmplifyOcclusionEffect>();
            }
            // Without the component on the camera there is nothing to drive.
            if(ambientOcclusion == null)
            {
                return false;
            }

            // The volume's enabled value turns the component on or off; parameters are copied only
            // while it is on.
            ambientOcclusion.enabled = enabled.value;
            if (enabled.value)
            {
                // Each assignment reads the parameter's current value through the implicit
                // conversion from ParameterOverride to its value type.
                ambientOcclusion.Intensity = Intensity;
                ambientOcclusion.Tint = Tint;
                ambientOcclusion.Radius = Radius;
                ambientOcclusion.PowerExponent = PowerExponent;
                ambientOcclusion.Bias = Bias;

                ambientOcclusion.FadeStart = FadeStart;
                ambientOcclusion.FadeLength = FadeLength;
                ambientOcclusion.FadeToIntensity = FadeToIntensity;
                ambientOcclusion.FadeToRadius = FadeToRadius;
                ambientOcclusion.FadeToPowerExponent = FadeToPowerExponent;

                ambientOcclusion.BlurRadius = BlurRadius;
                ambientOcclusion.BlurPasses = BlurPasses;
                ambientOcclusion.BlurSharpness = BlurSharpness;
            }

            // Returning false keeps the stack from scheduling the empty renderer.
            return false;
        }
    }

    public sealed class AmbientOcclusionVolumeRenderer : PostProcessEffectRenderer<AmbientOcclusionVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
        }
    }
}
