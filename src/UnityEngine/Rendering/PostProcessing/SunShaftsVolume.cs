/*
 * Drives a SunShafts image effect on the camera from post-process volume settings rather than
 * drawing anything itself. The stack calls IsEnabledAndSupported, which finds the camera's
 * SunShafts component, switches it on or off and copies the volume's current values into it. It
 * then returns false, so SunShaftsVolumeRenderer never runs. A static flag shared by all instances
 * can force the effect off.
 */
using System;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(SunShaftsVolumeRenderer), PostProcessEvent.BeforeTransparent, "Mass/SunShafts", true)]
    public sealed class SunShaftsVolume : PostProcessEffectSettings
    {
        /// <summary>
        /// Global switch read by every SunShaftsVolume; when false, the SunShafts component is
        /// disabled even if the volume's own enabled parameter is true.
        /// </summary>
        static bool enableOverride = true;

        [Tooltip("Use Depth Texture")]
        public BoolParameter useDepthTexture = new BoolParameter { value = true };

        public SunShaftsResolutionParameter resolution = new SunShaftsResolutionParameter { value = SunShafts.SunShaftsResolution.Normal };

        public ShaftsScreenBlendModeParameter screenBlendMode = new ShaftsScreenBlendModeParameter { value = SunShafts.ShaftsScreenBlendMode.Screen };

        public Vector2Parameter sunScreenPosition = new Vector2Parameter { value = new Vector2(0.5f, 0.5f) };

        public ColorParameter sunThreshold = new ColorParameter { value = new Color(0.87f, 0.74f, 0.65f) };

        public ColorParameter sunColor = new ColorParameter { value = Color.white };

        public FloatParameter maxRadius = new FloatParameter { value = 0.75f };

        public FloatParameter sunShaftBlurRadius = new FloatParameter { value = 2.5f };

        public IntParameter radialBlurIterations = new IntParameter { value = 2 };

        public FloatParameter sunShaftIntensity = new FloatParameter { value = 1.15f };

        /// <summary>
        /// Filled from the camera on first use and reused afterwards, even when a later context
        /// belongs to another camera.
        /// </summary>
        [NonSerialized] public SunShafts sunShafts;

        public static void SetEnableOverride(bool enableOverride)
        {
            SunShaftsVolume.enableOverride = enableOverride;
        }

        public static bool GetEnableOverride()
        {
            return SunShaftsVolume.enableOverride;
        }

        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            // Without a render list nothing is touched, so the component keeps whatever state it
            // had.
            if (!renderList) return false;

            if(sunShafts == null) sunShafts = context.camera.GetComponent<SunShafts>();

            if (sunShafts == null) return false;

            sunShafts.enabled = enabled.value && enableOverride;
            // Values are copied only while enabled, so a disabled component keeps the last values
            // it received; each parameter converts to its plain value on assignment.
            if(sunShafts.enabled)
            {
                sunShafts.useDepthTexture = useDepthTexture;
                sunShafts.resolution = resolution;
                sunShafts.screenBlendMode = screenBlendMode;
                sunShafts.sunScreenPosition = sunScreenPosition;
                sunShafts.sunThreshold = sunThreshold;
                sunShafts.sunColor = sunColor;
                sunShafts.maxRadius = maxRadius;
                sunShafts.sunShaftBlurRadius = sunShaftBlurRadius;
                sunShafts.radialBlurIterations = radialBlurIterations;
                sunShafts.sunShaftIntensity = sunShaftIntensity;
            }

            // Returns false in every case, so the stack skips the empty renderer below and the
            // SunShafts component does the drawing.
            return false;
        }
    }

    public sealed class SunShaftsVolumeRenderer : PostProcessEffectRenderer<SunShaftsVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
        }
    }
}
