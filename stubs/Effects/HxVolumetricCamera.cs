// Stand-in for the third-party HxVolumetricCamera camera component: it holds the settings that HxVolumetricVolume
// writes, the render order and colour-banding switch its renderer reads, and the apply material it blits with.
// It draws nothing itself.
using UnityEngine;

public class HxVolumetricCamera : MonoBehaviour
{
    public enum HxAmbientMode { UseRenderSettings }
    public enum HxTintMode { Off }
    public enum Resolution { half }
    public enum hxRenderOrder { ImageEffect, ImageEffectForStackV2 }

    public static Material ApplyMaterial = new Material(Shader.Find("Hidden/HxVolumetricApply"));

    public hxRenderOrder RenderOrder;
    public bool RemoveColorBanding;

    public float Density;
    public float MieScattering;
    public float Extinction;
    public float ExtinctionEffect;
    public float SunSize;
    public bool SunBleed;

    public float AmbientLightingStrength;
    public HxAmbientMode Ambient;
    public Color AmbientSky;
    public Color AmbientEquator;
    public Color AmbientGround;
    public float AmbientIntensity;

    public HxTintMode TintMode;
    public Color TintColor;
    public Color TintColor2;
    public float TintGradient;
    public float TintIntensity;

    public Resolution resolution;
    public int SampleCount;
    public int DirectionalSampleCount;
    public float MaxDirectionalRayDistance;
    public float MaxLightDistance;

    public int blurCount;
    public float BlurDepthFalloff;
    public float DownsampledBlurDepthFalloff;
    public int UpSampledblurCount;
    public float DepthThreshold;
}
