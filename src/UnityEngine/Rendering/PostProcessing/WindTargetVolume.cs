/*
 * Passes wind settings blended by post-process volumes to a WindTarget component on the camera.
 * Before transparents are drawn, the renderer copies the frame through, then writes the five
 * settings into the camera's WindTarget, if it has one, and asks it to refresh.
 */
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(WindTargetVolumeRenderer), PostProcessEvent.BeforeTransparent, "Mass/WindTarget", true)]
    public sealed class WindTargetVolume : PostProcessEffectSettings
    {
        public FloatParameter m_Main;

        public FloatParameter m_Turbulence;

        public FloatParameter m_PulseMagnitude;

        public FloatParameter m_PulseFrequency;

        public Vector4Parameter m_WindDirection;

        /// <summary>
        /// Every setting starts at zero, including the direction, so values no volume overrides
        /// reach the WindTarget as zeros.
        /// </summary>
        public WindTargetVolume()
        {
            m_Main = new FloatParameter { value = 0f };
            m_Turbulence = new FloatParameter { value = 0f };
            m_PulseMagnitude = new FloatParameter { value = 0f };
            m_PulseFrequency = new FloatParameter { value = 0f };
            m_WindDirection = new Vector4Parameter { value = Vector4.zero };
        }
    }

    public sealed class WindTargetVolumeRenderer : PostProcessEffectRenderer<WindTargetVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
            // The frame passes through unchanged, so the effects after this one read a filled
            // destination.
            context.command.Blit(context.source, context.destination);

            // Looked up every frame rather than cached, so adding or removing the component takes
            // effect on the next render.
            WindTarget target = context.camera.GetComponent<WindTarget>();
            
            if (target == null) return;

            target.m_Main = settings.m_Main;
            target.m_Turbulence = settings.m_Turbulence;
            target.m_PulseMagnitude = settings.m_PulseMagnitude;
            target.m_PulseFrequency = settings.m_PulseFrequency;
            target.m_WindDirection = settings.m_WindDirection;
            // Called only after all five fields are set, so the refresh sees a complete set of
            // values.
            target.RefreshWind();
        }
    }
}
