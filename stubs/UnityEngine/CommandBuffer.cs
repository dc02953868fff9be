// Stand-in for the Unity engine's command buffer: it records what it is asked to draw, so the host can read
// what a frame drew.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        public readonly string name;

        public RenderTargetIdentifier(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public sealed class CommandBuffer
    {
        /// <summary>One recorded command; the fields that do not apply to its kind stay at their defaults.</summary>
        public sealed class Command
        {
            public string kind;
            public string sample;
            public RenderTargetIdentifier source;
            public RenderTargetIdentifier destination;
            public Mesh mesh;
            public Material material;
            public int pass;
            /// <summary>A copy of the properties as they were when the mesh was recorded.</summary>
            public MaterialPropertyBlock properties;
        }

        public readonly List<Command> commands = new List<Command>();

        public void BeginSample(string name) => commands.Add(new Command { kind = "BeginSample", sample = name });
        public void EndSample(string name) => commands.Add(new Command { kind = "EndSample", sample = name });

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Blit(source, dest, null, -1);

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) =>
            commands.Add(new Command { kind = "Blit", source = source, destination = dest, material = mat, pass = pass });

        internal void DrawMesh(Mesh mesh, Material material, int pass, MaterialPropertyBlock properties) =>
            commands.Add(new Command { kind = "DrawMesh", mesh = mesh, material = material, pass = pass, properties = properties.Copy() });
    }
}
