/*
 * Pushes ambient lighting and several global shader values from a post-processing volume into
 * scene-wide state. That state covers the RenderSettings ambient mode and colors, global shader
 * keywords, and global shader floats and colors. As with the other settings-only volumes,
 * everything happens in the enable check, which always returns false, so the empty renderer never
 * draws. Where the code compares first, a value is written only when it differs, but the rim and
 * foliage correction floats are written on every check.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Wraps Unity's AmbientMode enum for use as a volume parameter.
    /// </summary>
    [Serializable]
    public sealed class AmbientModeParameter : ParameterOverride<UnityEngine.Rendering.AmbientMode> { }


    [Serializable]
    [PostProcess(typeof(RenderSettingsVolumeRenderer), PostProcessEvent.BeforeTransparent, "Mass/RenderSettings")]
    public sealed class RenderSettingsVolume : PostProcessEffectSettings
    {
        public AmbientModeParameter m_Source = new AmbientModeParameter { value = UnityEngine.Rendering.AmbientMode.Trilight };
        public ColorParameter m_AmbientColor = new ColorParameter() { value = Color.white};
        /// <summary>
        /// ColorUsage(false, true) shows an HDR picker without alpha, so these colors' channels may
        /// exceed 1.
        /// </summary>
        [ColorUsage(false, true)]
        public ColorParameter m_SkyColor = new ColorParameter() { value = Color.white };
        [ColorUsage(false, true)]
        public ColorParameter m_EquatorColor = new ColorParameter() { value = Color.white };
        [ColorUsage(false, true)]
        public ColorParameter m_GroundColor = new ColorParameter() { value = Color.white };

        [Range(0,1)]
        public FloatParameter m_RimCorrection = new FloatParameter() { value = 0 };
        public FloatParameter m_FoliageCorrection = new FloatParameter() { value = 0 };

        [ColorUsage(false, true)]
        public ColorParameter m_HeroRimColor = new ColorParameter() { value = Color.black };
        [Range(0.01f, 30f)]
        public FloatParameter m_HeroRimPower = new FloatParameter() { value = 3.0f };
        [Range(0,1)]
        public FloatParameter m_HeroRimSun = new FloatParameter() { value = 0 };
        public FloatParameter m_HeroRimNormals = new FloatParameter() { value = 0 };
        [Range(0.01f, 30f)]
        public FloatParameter m_HeroRimPowerNormals = new FloatParameter() { value = 0 };

        /// <summary>
        /// Property IDs are resolved once, so each check passes integers to the global setters
        /// instead of names.
        /// </summary>
        private static readonly int _RimCorrection = Shader.PropertyToID("_RimCorrection");
        private static readonly int _FoliageCorrection = Shader.PropertyToID("_FoliageCorrection");
        private static readonly int _HeroRimColor = Shader.PropertyToID("_HeroRimColor");
        private static readonly int _HeroRimPower = Shader.PropertyToID("_HeroRimPower");
        private static readonly int _HeroRimSun = Shader.PropertyToID("_HeroRimSun");
        private static readonly int _HeroRimNormals = Shader.PropertyToID("_HeroRimNormals");
        private static readonly int _HeroRimNormalsPower = Shader.PropertyToID("_HeroRimNormalsPower");

        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            if (!renderList) return false;

            if (!enabled) return false;

            if (RenderSettings.ambientMode != m_Source.value)
            {
                RenderSettings.ambientMode = m_Source.value;
            }
            // Skybox and Flat both write ambientLight, and Trilight writes the three gradient
            // colors. Any other mode, such as Custom, changes only the mode and leaves the colors
            // alone.
            switch (m_Source.value)
            {
                case UnityEngine.Rendering.AmbientMode.Skybox:
                case UnityEngine.Rendering.AmbientMode.Flat:
                    if (!RenderSettings.ambientLight.Equals(m_AmbientColor))
                    {
                        RenderSettings.ambientLight = m_AmbientColor;
                    }
                    break;
                case UnityEngine.Rendering.AmbientMode.Trilight:
                    if (!RenderSettings.ambientSkyColor.Equals(m_SkyColor))
                    {
                        RenderSettings.ambientSkyColor = m_SkyColor;
                    }
                    if(!RenderSettings.ambientEquatorColor.Equals(m_EquatorColor))
                    {
                        RenderSettings.ambientEquatorColor = m_EquatorColor;
                    }
                    if (!RenderSettings.ambientGroundColor.Equals(m_GroundColor))
                    {
                        RenderSettings.ambientGroundColor = m_GroundColor;
                    }
                    break;
            }

            // The keyword follows the value's sign: 0.3 enables _RIM_CORRECTION, while 0 or a
            // negative value disables it.
            if (m_RimCorrection > 0)
            {
                if (!Shader.IsKeywordEnabled("_RIM_CORRECTION"))
                {
                    Shader.EnableKeyword("_RIM_CORRECTION");
                }
            }
            else if (Shader.IsKeywordEnabled("_RIM_CORRECTION"))
            {
                Shader.DisableKeyword("_RIM_CORRECTION");
            }

            // Foliage correction also needs rim correction: with rim 0 and foliage 1 the foliage
            // keyword is off, yet the global floats below are still set to 0 and 1.
            if (m_FoliageCorrection > 0 && m_RimCorrection > 0)
            {
                if (!Shader.IsKeywordEnabled("_FOLIAGE_CORRECTION"))
                {
                    Shader.EnableKeyword("_FOLIAGE_CORRECTION");
                }
            }
            else if (Shader.IsKeywordEnabled("_FOLIAGE_CORRECTION"))
            {
                Shader.DisableKeyword("_FOLIAGE_CORRECTION");
            }


            Shader.SetGlobalFloat(_RimCorrection, m_RimCorrection);
            Shader.SetGlobalFloat(_FoliageCorrection, m_FoliageCorrection);

            Color heroRimColor = m_HeroRimColor;
            // Hero rim turns on when the color's red, green and blue sum above zero or the normals
            // value is positive; alpha is ignored. With the default black color and zero normals,
            // the keyword is disabled and the five hero globals are not written, so shaders keep
            // their previous values.
            if(heroRimColor.r + heroRimColor.g + heroRimColor.b > 0 || m_HeroRimNormals > 0) {
                Shader.SetGlobalColor(_HeroRimColor, m_HeroRimColor);
                Shader.SetGlobalFloat(_HeroRimPower, m_HeroRimPower);
                Shader.SetGlobalFloat(_HeroRimSun, m_HeroRimSun);
                Shader.SetGlobalFloat(_HeroRimNormals, m_HeroRimNormals);
                Shader.SetGlobalFloat(_HeroRimNormalsPower, m_HeroRimPowerNormals);
                if (!Shader.IsKeywordEnabled("_HERORIM"))
                {
                    Shader.EnableKeyword("_HERORIM");
                }
            }
            else if(Shader.IsKeywordEnabled("_HERORIM"))
            {
                Shader.DisableKeyword("_HERORIM");
            }

            return false;
        }
    }

    public sealed class RenderSettingsVolumeRenderer : PostProcessEffectRenderer<RenderSettingsVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
        }
    }
}
