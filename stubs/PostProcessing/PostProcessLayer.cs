// Stand-in for Unity's post-processing stack: the layer on a camera that runs one profile of effects, a frame at
// a time. Overlapping volumes are not blended; the profile's settings are used as they are.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public readonly List<PostProcessEffectSettings> profile = new List<PostProcessEffectSettings>();

        private readonly Dictionary<PostProcessEffectSettings, PostProcessEffectRenderer> renderers = new Dictionary<PostProcessEffectSettings, PostProcessEffectRenderer>();
        private readonly PropertySheetFactory propertySheets = new PropertySheetFactory();
        private readonly PostProcessResources resources = new PostProcessResources();

        public PostProcessLayer()
        {
            resources.shaders.lensFlares = Shader.Find("Hidden/LensFlares");
        }

        /// <summary>
        /// Runs one frame: asks each effect whether it renders and runs the renderer of each that does. Returns the
        /// context, whose command buffer holds what the frame drew.
        /// </summary>
        public PostProcessRenderContext RenderFrame()
        {
            PostProcessRenderContext context = new PostProcessRenderContext
            {
                camera = GetComponent<Camera>(),
                command = new CommandBuffer(),
                source = new RenderTargetIdentifier("source"),
                destination = new RenderTargetIdentifier("destination"),
                propertySheets = propertySheets,
                resources = resources,
            };
            foreach (PostProcessEffectSettings effect in profile)
            {
                if (!effect.IsEnabledAndSupported(context, true)) continue;
                if (!renderers.TryGetValue(effect, out PostProcessEffectRenderer renderer))
                {
                    Type rendererType = effect.GetType().GetCustomAttribute<PostProcessAttribute>().renderer;
                    renderer = (PostProcessEffectRenderer)Activator.CreateInstance(rendererType);
                    renderer.SetSettings(effect);
                    renderers[effect] = renderer;
                }
                renderer.Render(context);
            }
            return context;
        }
    }
}
