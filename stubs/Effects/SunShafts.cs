// Stand-in for the third-party SunShafts image effect of Unity's standard assets: it holds the settings that
// SunShaftsVolume writes and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class SunShafts : MonoBehaviour
    {
        public enum SunShaftsResolution { Normal }
        public enum ShaftsScreenBlendMode { Screen }

        public bool useDepthTexture;
        public SunShaftsResolution resolution;
        public ShaftsScreenBlendMode screenBlendMode;
        public Vector2 sunScreenPosition;
        public Color sunThreshold;
        public Color sunColor;
        public float maxRadius;
        public float sunShaftBlurRadius;
        public int radialBlurIterations;
        public float sunShaftIntensity;
    }
}
