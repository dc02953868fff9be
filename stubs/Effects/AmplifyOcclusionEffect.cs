// Stand-in for the third-party AmplifyOcclusionEffect camera component: it holds the settings that
// AmbientOcclusionVolume writes and draws nothing.
using UnityEngine;

public class AmplifyOcclusionEffect : MonoBehaviour
{
    public float Intensity;
    public Color Tint;
    public float Radius;
    public float PowerExponent;
    public float Bias;

    public float FadeStart;
    public float FadeLength;
    public float FadeToIntensity;
    public float FadeToRadius;
    public float FadeToPowerExponent;

    public int BlurRadius;
    public int BlurPasses;
    public float BlurSharpness;
}
