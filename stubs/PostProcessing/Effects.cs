// Stand-in for Unity's post-processing stack: effect settings, their renderers, the attribute that joins the two,
// and the render context and property sheets an effect renders with.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent { BeforeTransparent, BeforeStack }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;

        /// <summary>
        /// Only the renderer type is kept; eventType, menuItem and allowInSceneView are ignored,
        /// whereas Unity's attribute stores each in a field.
        /// </summary>
        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer;
        }
    }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { value = true };

        /// <summary>
        /// Asked every frame; the renderer runs only where this answers true.
        /// </summary>
        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context, bool renderList)
        {
            return enabled.value;
        }
    }

    public abstract class PostProcessEffectRenderer
    {
        internal abstract void SetSettings(PostProcessEffectSettings settings);

        public abstract void Render(PostProcessRenderContext context);
    }

    public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
    {
        public T settings { get; private set; }

        internal override void SetSettings(PostProcessEffectSettings settings)
        {
            this.settings = (T)settings;
        }
    }

    public sealed class PostProcessResources
    {
        public sealed class Shaders
        {
            public Shader lensFlares;
        }

        public Shaders shaders = new Shaders();
    }

    public sealed class PropertySheet
    {
        public readonly Material material;
        public readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        internal PropertySheet(Material material)
        {
            this.material = material;
        }
    }

    /// <summary>Hands out one property sheet per shader.</summary>
    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

        public PropertySheet Get(Shader shader)
        {
            if (!sheets.TryGetValue(shader, out PropertySheet sheet))
            {
                sheet = new PropertySheet(new Material(shader));
                sheets[shader] = sheet;
            }
            return sheet;
        }
    }

    public sealed class PostProcessRenderContext
    {
        public Camera camera;
        public CommandBuffer command;
        public RenderTargetIdentifier source;
        public RenderTargetIdentifier destination;
        public PropertySheetFactory propertySheets;
        public PostProcessResources resources;
    }

    public static class RuntimeUtilities
    {
        /// <summary>Draws the mesh over the screen with the sheet's material and properties.</summary>
        public static void BlitFullscreenMesh(CommandBuffer cmd, Mesh mesh, PropertySheet propertySheet, int pass)
        {
            cmd.DrawMesh(mesh, propertySheet.material, pass, propertySheet.properties);
        }
    }
}
