/*
 * Applies shadow quality values from a post-processing volume to Unity's global QualitySettings.
 * All the work happens inside the enable check, which writes each setting only when it differs
 * from the current value. The check then always returns false, so the empty renderer is never
 * asked to draw.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Wraps the ShadowCascades enum so it can be used as a volume parameter.
    /// </summary>
    [Serializable]
    public sealed class ShadowCascadesParameter : ParameterOverride<ShadowCascades> { }


    [Serializable]
    [PostProcess(typeof(QualitySettingsShadowsVolumeRenderer), PostProcessEvent.BeforeTransparent, "Mass/QualitySettingsShadows")]
    public sealed class QualitySettingsShadowsVolume : PostProcessEffectSettings
    {
        public FloatParameter m_ShadowDistance = new FloatParameter() { value = 50.0f };
        public FloatParameter m_ShadowNearPlaneOffset = new FloatParameter() { value = 6.84f };
        public ShadowCascadesParameter m_ShadowCascades = new ShadowCascadesParameter() { value = ShadowCascades.TWO_CASCADES_SHADOWS };
        public FloatParameter m_ShadowCascade2Split = new FloatParameter() { value = 0.389812619f };
        public Vector3Parameter m_ShadowCascade4Split = new Vector3Parameter { value = new Vector3(0.06666667f, 0.19999999f, 0.46666664f) };

        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            if (!renderList) return false;

            if (!enabled) return false;

            if(QualitySettings.shadowDistance != m_ShadowDistance)
            {
                QualitySettings.shadowDistance = m_ShadowDistance;
            }
            if (QualitySettings.shadowNearPlaneOffset != m_ShadowNearPlaneOffset)
            {
                QualitySettings.shadowNearPlaneOffset = m_ShadowNearPlaneOffset;
            }
            // The enum's underlying value is written directly as the cascade count, so its numeric
            // values must be counts that QualitySettings.shadowCascades accepts.
            if (QualitySettings.shadowCascades != (int)m_ShadowCascades.value)
            {
                QualitySettings.shadowCascades = (int)m_ShadowCascades.value;
            }
            // Only the split for the chosen cascade count is written; the other split setting
            // keeps whatever value it already had.
            if (m_ShadowCascades == ShadowCascades.TWO_CASCADES_SHADOWS)
            {
                if (QualitySettings.shadowCascade2Split != m_ShadowCascade2Split)
                {
                    QualitySettings.shadowCascade2Split = m_ShadowCascade2Split;
                }
            }
            if (m_ShadowCascades == ShadowCascades.FOUR_CASCADES_SHADOWS)
            {
                Vector3 currentValue = QualitySettings.shadowCascade4Split;
                Vector3 targetValue = m_ShadowCascade4Split;
                // Components are compared exactly, because Vector3's == treats vectors within a
                // small tolerance as equal and would skip tiny edits.
                if (currentValue.x != targetValue.x || currentValue.y != targetValue.y || currentValue.z != targetValue.z)
                {
                    QualitySettings.shadowCascade4Split = targetValue;
                }
            }
            return false;
        }
    }

    public sealed class QualitySettingsShadowsVolumeRenderer : PostProcessEffectRenderer<QualitySettingsShadowsVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
        }
    }
}
