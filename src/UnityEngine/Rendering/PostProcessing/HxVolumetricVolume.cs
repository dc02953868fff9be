/*
 * Exposes the volumetric lighting options of a HxVolumetricCamera component as post-processing
 * volume parameters, and drives that component from them. During the enable check, the settings
 * object finds the component on the rendering camera and caches it. It then switches the component
 * on or off and copies every parameter value onto it. The check reports the effect as renderable
 * only when the component's render order is ImageEffectForStackV2, and the renderer then does a
 * single blit with HxVolumetricCamera's shared apply material. Render reads the cached component,
 * so it depends on the enable check having found it first.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Range attributes only shape the inspector sliders; nothing in this class clamps values set
    /// from code, so the camera component receives them as they are.
    /// </summary>
    [Serializable]
    [PostProcess(typeof(HxVolumetricVolumeRenderer), PostProcessEvent.BeforeStack, "Mass/HxVolumetric")]
    public sealed class HxVolumetricVolume : PostProcessEffectSettings
    {
        [Header("Light Scattering")]
        [Range(0, 1)]
        [Tooltip("Density of air")]
        public FloatParameter m_Density = new FloatParameter() { value = 0.05f };
        [Tooltip("0 for even scattering, 1 for forward scattering")]
        [Range(0, 0.995f)]
        public FloatParameter m_MieScattering = new FloatParameter() { value = 0.4f };
        [Range(0, 0.5f)]
        [Tooltip("dimms results over distance")]
        public FloatParameter m_Extinction = new FloatParameter() { value = 0.05f };
        [Tooltip("Tone down Extinction effect on FinalColor")]
        [Range(0, 1f)]
        public FloatParameter m_ExtinctionEffect = new FloatParameter() { value = 0f };
        [Range(0, 1f)]
        [Tooltip("Create a sun using mie Scattering")]
        public FloatParameter m_SunSize = new FloatParameter() { value = 0f };
        [Tooltip("Allows the sun to bleed over the edge of objects (recommend using bloom)")]
        public BoolParameter m_SunBleed = new BoolParameter() { value = true };

        [Header("Ambient & Tint")]
        [Range(0, 2f)]
        public FloatParameter m_AmbientLightingStrength = new FloatParameter() { value = 0.5f };
        public HxVolumetricCamera_HxAmbientModeParameter m_AmbientMode = new HxVolumetricCamera_HxAmbientModeParameter { value = HxVolumetricCamera.HxAmbientMode.UseRenderSettings };
        public ColorParameter m_AmbientSky = new ColorParameter() { value = Color.white };
        public ColorParameter m_AmbientEquator = new ColorParameter() { value = Color.white };
        public ColorParameter m_AmbientGround = new ColorParameter() { value = Color.white };
        [Range(0, 1f)]
        public FloatParameter m_AmbientIntesity = new FloatParameter() { value = 1f };

        public HxVolumetricCamera_HxTintModeParameter m_TintMode = new HxVolumetricCamera_HxTintModeParameter { value = HxVolumetricCamera.HxTintMode.Off };
        public ColorParameter m_TintColor = new ColorParameter() { value = Color.red };
        public ColorParameter m_TintColor2 = new ColorParameter() { value = Color.blue };
        [Range(0, 1f)]
        public FloatParameter m_TintGradient = new FloatParameter() { value = 0.2f };
        public FloatParameter m_TintIntensity = new FloatParameter() { value = 0.2f };

        [Header("General Settings")]
        [Tooltip("Rending resolution, Lower for more speed, higher for better quality")]
        public HxVolumetricCamera_ResolutionParameter m_resolution = new HxVolumetricCamera_ResolutionParameter() { value = HxVolumetricCamera.Resolution.half };
        [Tooltip("How many samples per pixel, Recommended 4-8 for point, 6 - 16 for Directional")]
        [Range(2, 64)]
        public IntParameter m_SampleCount = new IntParameter() { value = 4 };
        [Tooltip("How many samples per pixel, Recommended 4-8 for point, 6 - 16 for Directional")]
        [Range(2, 64)]
        public IntParameter m_DirectionalSampleCount = new IntParameter() { value = 8 };
        [Tooltip("Max distance the directional light gets raymarched.")]
        public FloatParameter m_MaxDirectionalRayDistance = new FloatParameter() { value = 128f };
        [Tooltip("Any point of spot lights passed this point will not render.")]
        public FloatParameter m_MaxLightDistance = new FloatParameter() { value = 128f };

        [Header("Advanced Settings")]
        [Range(0, 4)]
        [Tooltip("Blur results of volumetric pass")]
        public IntParameter m_blurCount = new IntParameter() { value = 1 };
        [Tooltip("Used in final blur pass, Higher number will retain silhouette")]
        public FloatParameter m_BlurDepthFalloff = new FloatParameter() { value = 5 };
        [Tooltip("Used in Downsample blur pass, Higher number will retain silhouette")]
        public FloatParameter m_DownsampledBlurDepthFalloff = new FloatParameter() { value = 5 };
        [Range(0, 4)]
        [Tooltip("Blur bad results after upscaling")]
        public IntParameter m_UpSampledblurCount = new IntParameter() { value = 0 };
        [Tooltip("If depth is with-in this threshold, bilinearly sample result")]
        public FloatParameter m_DepthThreshold = new FloatParameter() { value = 0.06f };

        /// <summary>
        /// Not serialized, so it starts null after deserialization and is looked up on the next
        /// enable check; once set it is not looked up again, so later checks keep using that same
        /// component.
        /// </summary>
        [NonSerialized]
        public HxVolumetricCamera hxVolumetricCamera;

        /// <summary>
        /// Static, so one flag gates every HxVolumetricVolume instance at once; it starts true and
        /// is combined with each volume's own enabled toggle in the enable check.
        /// </summary>
        private static bool enableOverride = true;
        /// <summary>
        /// Setting false makes the next enable check of any volume disable the camera component
        /// even when that volume is enabled; nothing changes until a check runs.
        /// </summary>
        public static void SetEnableOverride(bool enableOverride)
        {
            HxVolumetricVolume.enableOverride = enableOverride;
        }

        /// <summary>
        /// Returns false without touching anything when renderList is false or the camera has no
        /// HxVolumetricCamera. Otherwise the component's enabled state is written on every call, so
        /// turning the volume off disables the component instead of only skipping the blit.
        /// </summary>
        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            if (!renderList) return false;

            if (hxVolumetricCamera == null) hxVolumetricCamera = context.camera.GetComponent<HxVolumetricCamera>();
            if (hxVolumetricCamera == null) return false;

            // For example, an enabled volume with the static override set to false leaves the
            // component disabled, and the method returns false.
            hxVolumetricCamera.enabled = this.enabled.value && enableOverride;

            if (hxVolumetricCamera.enabled)
            {
                // Each assignment goes through ParameterOverride's implicit conversion, so the
                // component receives the parameter's current value, not the parameter object.
                hxVolumetricCamera.Density = m_Density;
                hxVolumetricCamera.MieScattering = m_MieScattering;
                hxVolumetricCamera.Extinction = m_Extinction;
                hxVolumetricCamera.ExtinctionEffect = m_ExtinctionEffect;
                hxVolumetricCamera.SunSize = m_SunSize;
                hxVolumetricCamera.SunBleed = m_SunBleed;

                hxVolumetricCamera.AmbientLightingStrength = m_AmbientLightingStrength;
                hxVolumetricCamera.Ambient = m_AmbientMode;
                hxVolumetricCamera.AmbientSky = m_AmbientSky;
                hxVolumetricCamera.AmbientEquator = m_AmbientEquator;
                hxVolumetricCamera.AmbientGround = m_AmbientGround;
                hxVolumetricCamera.AmbientIntensity = m_AmbientIntesity;

                hxVolumetricCamera.TintMode = m_TintMode;
                hxVolumetricCamera.TintColor = m_TintColor;
                hxVolumetricCamera.TintColor2 = m_TintColor2;
                hxVolumetricCamera.TintGradient = m_TintGradient;
                hxVolumetricCamera.TintIntensity = m_TintIntensity;

                hxVolumetricCamera.resolution = m_resolution;
                hxVolumetricCamera.SampleCount = m_SampleCount;
                hxVolumetricCamera.DirectionalSampleCount = m_DirectionalSampleCount;
                hxVolumetricCamera.MaxDirectionalRayDistance = m_MaxDirectionalRayDistance;
                hxVolumetricCamera.MaxLightDistance = m_MaxLightDistance;

                hxVolumetricCamera.blurCount = m_blurCount;
                hxVolumetricCamera.BlurDepthFalloff = m_BlurDepthFalloff;
                hxVolumetricCamera.DownsampledBlurDepthFalloff = m_DownsampledBlurDepthFalloff;
                hxVolumetricCamera.UpSampledblurCount = m_UpSampledblurCount;
                hxVolumetricCamera.DepthThreshold = m_DepthThreshold;

                // With any other render order the component is still enabled and configured, but
                // false is returned, so this renderer's blit is skipped.
                return (hxVolumetricCamera.RenderOrder == HxVolumetricCamera.hxRenderOrder.ImageEffectForStackV2);
            }

            return false;
        }

    }

    public sealed class HxVolumetricVolumeRenderer : PostProcessEffectRenderer<HxVolumetricVolume>
    {

        public override void Render(PostProcessRenderContext context)
        {
            var c = context.command;
            c.BeginSample("HxVolumetric");
            // The pass index is 1 in linear color space and 2 in gamma, plus 2 when
            // RemoveColorBanding is off. For example, gamma with banding removal gives 2, and
            // linear without it gives 3, so passes 1 to 4 are used. settings.hxVolumetricCamera is
            // the component cached by the enable check, which only returns true after finding it.
            context.command.Blit(context.source, context.destination, HxVolumetricCamera.ApplyMaterial, (QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 2) + (settings.hxVolumetricCamera.RemoveColorBanding ? 0 : 2));
            c.EndSample("HxVolumetric");
        }
    }
}
