/*
 * Registers a bloom entry in the volume menu that has no parameters and always reports itself as
 * disabled, so its empty renderer never runs.
 */
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(BloomVolumeRenderer), PostProcessEvent.BeforeStack, "Mass/Bloom", true)]
    public sealed class BloomVolume : PostProcessEffectSettings
    {
        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            return false;
        }
    }

    public sealed class BloomVolumeRenderer : PostProcessEffectRenderer<BloomVolume>
    {
        public override void Render(PostProcessRenderContext context)
        {
        }
    }
}
