/*
 * Checks that a post-process volume in a camera layer's profile, when that layer renders a frame,
 * switches an effect component on the camera's game object on or off, copies its parameter values
 * into it, and records the expected commands. Each test builds the camera with CameraWith, adds
 * the component with Add so that Dispose disables it afterwards, sets parameters through .value,
 * then calls RenderFrame and inspects the command list and the component. Static switches such as
 * SetEnableOverride and QualitySettings.activeColorSpace are put back in finally blocks because
 * they outlive the test.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraEffectVolumeTests : SceneTest
{
    [Fact]
    public void AmbientOcclusionVolumeSwitchesAndSetsTheCameraEffect()
    {
        AmbientOcclusionVolume volume = new AmbientOcclusionVolume();
        volume.Intensity.value = 0.7f;
        volume.Tint.value = Color.red;
        volume.BlurPasses.value = 3;
        PostProcessLayer layer = CameraWith(volume);
        AmplifyOcclusionEffect effect = Add<AmplifyOcclusionEffect>(layer.gameObject);
        // Starting the component disabled lets the assertions after the frame show that rendering
        // switched it on.
        effect.enabled = false;

        // An empty list means this volume records no drawing; the frame only drives the component.
        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.True(effect.enabled);
        Assert.Equal(0.7f, effect.Intensity);
        Assert.Equal(Color.red, effect.Tint);
        Assert.Equal(1.8f, effect.PowerExponent);
        Assert.Equal(3, effect.BlurPasses);

        // With the volume's own enabled parameter off, the next frame is expected to disable the
        // component again.
        volume.enabled.value = false;
        layer.RenderFrame();
        Assert.False(effect.enabled);
    }

    [Fact]
    public void HxVolumetricVolumeSetsTheCameraAndBlitsWithTheApplyMaterial()
    {
        HxVolumetricVolume volume = new HxVolumetricVolume();
        volume.m_Density.value = 0.2f;
        volume.m_SampleCount.value = 6;
        PostProcessLayer layer = CameraWith(volume);
        HxVolumetricCamera hx = Add<HxVolumetricCamera>(layer.gameObject);
        // Only this order draws through the stack; a later test shows that ImageEffect records
        // nothing.
        hx.RenderOrder = HxVolumetricCamera.hxRenderOrder.ImageEffectForStackV2;
        hx.RemoveColorBanding = true;
        hx.enabled = false;

        var commands = layer.RenderFrame().command.commands;

        Assert.True(hx.enabled);
        Assert.Equal(0.2f, hx.Density);
        Assert.Equal(6, hx.SampleCount);
        Assert.Equal(Color.blue, hx.TintColor2);
        // The single blit is wrapped in a profiling sample, so it sits at commands[1].
        Assert.Equal(new[] { "BeginSample", "Blit", "EndSample" }, commands.ConvertAll(c => c.kind));
        Assert.Same(HxVolumetricCamera.ApplyMaterial, commands[1].material);
        Assert.Equal("source", commands[1].source.name);
        Assert.Equal("destination", commands[1].destination.name);
    }

    [Fact]
    public void HxVolumetricPassFollowsColourSpaceAndBandingRemoval()
    {
        HxVolumetricVolume volume = new HxVolumetricVolume();
        PostProcessLayer layer = CameraWith(volume);
        HxVolumetricCamera hx = Add<HxVolumetricCamera>(layer.gameObject);
        hx.RenderOrder = HxVolumetricCamera.hxRenderOrder.ImageEffectForStackV2;
        try
        {
            // Each tuple is colour space, banding removal and the expected pass: linear or gamma
            // with removal give 1 or 2, and without removal they give 3 or 4.
            foreach ((ColorSpace space, bool removeBanding, int pass) in new[] { (ColorSpace.Linear, true, 1), (ColorSpace.Gamma, true, 2), (ColorSpace.Linear, false, 3), (ColorSpace.Gamma, false, 4) })
            {
                QualitySettings.activeColorSpace = space;
                hx.RemoveColorBanding = removeBanding;
                Assert.Equal(pass, layer.RenderFrame().command.commands[1].pass);
            }
        }
        finally
        {
            QualitySettings.activeColorSpace = ColorSpace.Linear;
        }
    }

    [Fact]
    public void HxVolumetricVolumeIsSwitchedOffByTheOverrideOrItsFlagAndDrawsOnlyForTheStackOrder()
    {
        HxVolumetricVolume volume = new HxVolumetricVolume();
        PostProcessLayer layer = CameraWith(volume);
        HxVolumetricCamera hx = Add<HxVolumetricCamera>(layer.gameObject);

        // With the plain ImageEffect order, the frame still enables the component and copies the
        // density, but it records nothing.
        hx.RenderOrder = HxVolumetricCamera.hxRenderOrder.ImageEffect;
        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.True(hx.enabled);
        // Density is not set on this volume, so this assertion pins the value a fresh volume hands
        // on.
        Assert.Equal(0.05f, hx.Density);

        hx.RenderOrder = HxVolumetricCamera.hxRenderOrder.ImageEffectForStackV2;
        // The override is static and covers every such volume; the finally turns it back on so
        // that later frames and tests are not switched off.
        HxVolumetricVolume.SetEnableOverride(false);
        try
        {
            Assert.Empty(layer.RenderFrame().command.commands);
            Assert.False(hx.enabled);
        }
        finally
        {
            HxVolumetricVolume.SetEnableOverride(true);
        }

        // With the override back on, the volume's own flag alone is expected to switch the
        // component off and stop drawing.
        volume.enabled.value = false;
        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.False(hx.enabled);
    }

    [Fact]
    public void SunShaftsVolumeSwitchesAndSetsTheCameraEffect()
    {
        SunShaftsVolume volume = new SunShaftsVolume();
        volume.sunShaftIntensity.value = 2f;
        volume.sunScreenPosition.value = new Vector2(0.25f, 0.75f);
        PostProcessLayer layer = CameraWith(volume);
        SunShafts shafts = Add<SunShafts>(layer.gameObject);
        shafts.enabled = false;

        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.True(shafts.enabled);
        Assert.Equal(2f, shafts.sunShaftIntensity);
        Assert.Equal(0.75f, shafts.sunScreenPosition.y);
        // The test sets neither value, so these assertions pin what a fresh volume passes to the
        // component.
        Assert.Equal(2, shafts.radialBlurIterations);
        Assert.True(shafts.useDepthTexture);
    }

    [Fact]
    public void SunShaftsVolumeIsSwitchedOffByTheOverrideOrItsFlag()
    {
        SunShaftsVolume volume = new SunShaftsVolume();
        PostProcessLayer layer = CameraWith(volume);
        SunShafts shafts = Add<SunShafts>(layer.gameObject);

        // This override is static, like the Hx one; the frame after it is restored is expected to
        // switch the shafts back on, so the override does not stick.
        SunShaftsVolume.SetEnableOverride(false);
        try
        {
            layer.RenderFrame();
            Assert.False(shafts.enabled);
        }
        finally
        {
            SunShaftsVolume.SetEnableOverride(true);
        }
        layer.RenderFrame();
        Assert.True(shafts.enabled);

        volume.enabled.value = false;
        layer.RenderFrame();
        Assert.False(shafts.enabled);
    }

    [Fact]
    public void WindTargetVolumeCopiesTheWindPassesTheFrameOnAndTheTargetPublishesIt()
    {
        WindTargetVolume volume = new WindTargetVolume();
        volume.m_Main.value = 1.5f;
        volume.m_Turbulence.value = 0.5f;
        volume.m_PulseMagnitude.value = 0.25f;
        volume.m_PulseFrequency.value = 2f;
        volume.m_WindDirection.value = new Vector4(0f, 0f, 1f, 0f);
        PostProcessLayer layer = CameraWith(volume);
        WindTarget wind = Add<WindTarget>(layer.gameObject);

        var commands = layer.RenderFrame().command.commands;

        // Assert.Single fails on an empty or longer list; here the frame is passed on by one blit
        // into destination, with no sample around it.
        Assert.Equal("Blit", Assert.Single(commands).kind);
        Assert.Equal("destination", commands[0].destination.name);

        Assert.Equal(1.5f, wind.m_Main);
        Assert.Equal(0.5f, wind.m_Turbulence);
        Assert.Equal(0.25f, wind.m_PulseMagnitude);
        Assert.Equal(2f, wind.m_PulseFrequency);
        Assert.Equal(1f, wind.m_WindDirection.z);
        // The target is expected to publish the same values as shader globals under these property
        // names.
        Assert.Equal(1.5f, Shader.GetGlobalFloat(Shader.PropertyToID("_WindMain")));
        Assert.Equal(0.5f, Shader.GetGlobalFloat(Shader.PropertyToID("_WindTurbulence")));
        Assert.Equal(0.25f, Shader.GetGlobalFloat(Shader.PropertyToID("_WindPulseMagnitude")));
        Assert.Equal(2f, Shader.GetGlobalFloat(Shader.PropertyToID("_WindPulseFrequency")));
        Assert.Equal(1f, Shader.GetGlobalVector(Shader.PropertyToID("_WindDirection")).z);
    }
}
