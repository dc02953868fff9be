// Stand-in for the Unity engine's global state: time, logging, quality and render settings, kept as plain
// global values that the host sets and reads back.
using System;

namespace UnityEngine
{
    public enum ColorSpace { Gamma, Linear }

    public static class Time
    {
        /// <summary>Seconds since the last frame; the host sets it each frame.</summary>
        public static float deltaTime { get; set; }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; }
        public static float shadowNearPlaneOffset { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowCascade2Split { get; set; }
        public static Vector3 shadowCascade4Split { get; set; }
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Linear;
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static Color ambientLight { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox, Trilight, Flat, Custom }
}
