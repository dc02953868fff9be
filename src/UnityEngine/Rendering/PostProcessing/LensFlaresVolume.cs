/*
 * Adds lens flares as a post-processing volume effect driven by a LensFlaresTarget component on
 * the rendering camera. The enable check caches that component, mirrors the volume's enabled
 * toggle onto it, and reports the effect only when it has at least one target. The renderer copies
 * the source image and then draws each target's flare mesh on top.
 */
using SolvaVo.LensFlares;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(LensFlaresVolumeRenderer), PostProcessEvent.BeforeStack, "Mass/LensFlares")]
    public sealed class LensFlaresVolume : PostProcessEffectSettings
    {

        [NonSerialized]
        public LensFlaresTarget lensFlaresTarget;

        public override bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            if (!renderList) return false;

            if (lensFlaresTarget == null) lensFlaresTarget = context.camera.GetComponent<LensFlaresTarget>();
            if (lensFlaresTarget == null) return false;

            lensFlaresTarget.enabled = enabled.value;

            // Both conditions are needed: an enabled volume with an empty target list returns
            // false, and the renderer does not run.
            return (enabled.value && lensFlaresTarget.Targets().Count > 0);
        }
    }

    public sealed class LensFlaresVolumeRenderer : PostProcessEffectRenderer<LensFlaresVolume>
    {
        static private readonly int LensTex = Shader.PropertyToID("_LensTex");

        public override void Render(PostProcessRenderContext context)
        {
            var c = context.command;

            c.BeginSample("LensFlares");
            // The source is copied to the destination before the flare meshes are queued, so the
            // flares are drawn over the copy instead of being overwritten by it.
            context.command.Blit(context.source, context.destination);
            List<LensFlareObject> flares = settings.lensFlaresTarget.Targets();
            int flareLen = flares.Count;
            if (flareLen > 0) {
                var sheet = context.propertySheets.Get(context.resources.shaders.lensFlares);
                for (int i = 0; i < flareLen; i++)
                {
                    RenderLensFlare(c, sheet, flares[i], flares[i].IsVisible(context.camera));
                }
            }
            c.EndSample("LensFlares");
        }

        void RenderLensFlare(CommandBuffer cmd, PropertySheet sheet, LensFlareObject target, bool isVisible)
        {
            // UpdateVisible receives this flare's visibility for the current camera, and its
            // result alone decides whether the flare is drawn. The flare texture is set on the
            // shared sheet just before each draw is queued.
            if (!target.UpdateVisible(isVisible)) return;

            sheet.properties.SetTexture(LensTex, target.m_Flare.m_FlareTexture);
            RuntimeUtilities.BlitFullscreenMesh(cmd, target.GetMesh(), sheet, 0);
        }
    }
}
