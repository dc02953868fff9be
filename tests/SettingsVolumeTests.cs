/*
 * Checks code that writes engine-wide settings rather than drawing: shadow quality values from
 * QualitySettingsShadowsTarget and QualitySettingsShadowsVolume, ambient lighting, shader keywords
 * and globals from RenderSettingsVolume, and a BloomVolume that is registered yet never runs.
 * QualitySettings, RenderSettings and shader globals are static and outlive a test, so each test
 * resets or sets the values it checks before acting. Volumes act through a frame of the camera's
 * layer, and the target acts through being enabled or through Refresh.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class SettingsVolumeTests : SceneTest
{
    /// <summary>
    /// Zero marks a setting as not written, so the assertions can tell a written value from one
    /// left by an earlier test.
    /// </summary>
    private static void ResetQualitySettings()
    {
        QualitySettings.shadowDistance = 0f;
        QualitySettings.shadowNearPlaneOffset = 0f;
        QualitySettings.shadowCascades = 0;
        QualitySettings.shadowCascade2Split = 0f;
        QualitySettings.shadowCascade4Split = Vector3.zero;
    }

    [Fact]
    public void ShadowsTargetWritesItsSettingsOnEnable()
    {
        ResetQualitySettings();
        QualitySettingsShadowsTarget target = Add<QualitySettingsShadowsTarget>(new GameObject("Camera"));
        // Add has already enabled the target with default fields; turning it off before setting
        // them shows that re-enabling writes the current values.
        target.enabled = false;
        target.m_ShadowDistance = 80f;
        target.m_ShadowNearPlaneOffset = 2f;
        target.m_ShadowCascades = 2;
        target.m_ShadowCascade2Split = 0.25f;

        target.enabled = true;

        Assert.Equal(80f, QualitySettings.shadowDistance);
        Assert.Equal(2f, QualitySettings.shadowNearPlaneOffset);
        Assert.Equal(2, QualitySettings.shadowCascades);
        Assert.Equal(0.25f, QualitySettings.shadowCascade2Split);
    }

    [Fact]
    public void ShadowsTargetWritesOnlyTheSplitOfItsCascadeCount()
    {
        ResetQualitySettings();
        QualitySettingsShadowsTarget target = Add<QualitySettingsShadowsTarget>(new GameObject("Camera"));
        target.m_ShadowCascade2Split = 0.3f;
        target.m_ShadowCascade4Split = new Vector3(0.1f, 0.2f, 0.4f);

        // With one cascade, neither split is written, so both stay at the reset zero.
        target.m_ShadowCascades = 1;
        target.Refresh();
        Assert.Equal(0f, QualitySettings.shadowCascade2Split);
        Assert.Equal(Vector3.zero, QualitySettings.shadowCascade4Split);

        // With four cascades, only the four-way split is written; the 0.3 two-way split is left
        // out.
        target.m_ShadowCascades = 4;
        target.Refresh();
        Assert.Equal(0f, QualitySettings.shadowCascade2Split);
        Assert.Equal(new Vector3(0.1f, 0.2f, 0.4f), QualitySettings.shadowCascade4Split);
    }

    [Fact]
    public void ShadowsVolumeWritesTheSplitOfItsCascadeCountAndNeverRenders()
    {
        ResetQualitySettings();
        QualitySettingsShadowsVolume volume = new QualitySettingsShadowsVolume();
        // Only the cascade count is set; the distance, offset and splits expected below come from
        // the fresh volume.
        volume.m_ShadowCascades.value = ShadowCascades.FOUR_CASCADES_SHADOWS;
        PostProcessLayer layer = CameraWith(volume);

        // An empty command list shows that the volume writes its settings during the frame without
        // drawing.
        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.Equal(50f, QualitySettings.shadowDistance);
        Assert.Equal(6.84f, QualitySettings.shadowNearPlaneOffset);
        Assert.Equal(4, QualitySettings.shadowCascades);
        Assert.Equal(new Vector3(0.06666667f, 0.19999999f, 0.46666664f), QualitySettings.shadowCascade4Split);
        Assert.Equal(0f, QualitySettings.shadowCascade2Split);

        // Changing the count on the same volume makes the next frame write two cascades and the
        // two-way split.
        volume.m_ShadowCascades.value = ShadowCascades.TWO_CASCADES_SHADOWS;
        layer.RenderFrame();
        Assert.Equal(2, QualitySettings.shadowCascades);
        Assert.Equal(0.389812619f, QualitySettings.shadowCascade2Split);
    }

    [Fact]
    public void RenderSettingsVolumeSetsAmbientLightAndRimState()
    {
        RenderSettingsVolume volume = new RenderSettingsVolume();
        volume.m_SkyColor.value = Color.red;
        volume.m_GroundColor.value = Color.blue;
        volume.m_RimCorrection.value = 0.5f;
        volume.m_FoliageCorrection.value = 0.25f;
        volume.m_HeroRimColor.value = Color.red;
        volume.m_HeroRimPower.value = 4f;

        Assert.Empty(CameraWith(volume).RenderFrame().command.commands);

        // m_Source and the equator colour are not set, so Trilight and white are what a fresh
        // volume writes.
        Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
        Assert.Equal(Color.red, RenderSettings.ambientSkyColor);
        Assert.Equal(Color.white, RenderSettings.ambientEquatorColor);
        Assert.Equal(Color.blue, RenderSettings.ambientGroundColor);
        // With rim and foliage correction above 0 and a red hero rim colour, all three keywords
        // are expected on.
        Assert.True(Shader.IsKeywordEnabled("_RIM_CORRECTION"));
        Assert.True(Shader.IsKeywordEnabled("_FOLIAGE_CORRECTION"));
        Assert.True(Shader.IsKeywordEnabled("_HERORIM"));
        Assert.Equal(0.5f, Shader.GetGlobalFloat(Shader.PropertyToID("_RimCorrection")));
        Assert.Equal(0.25f, Shader.GetGlobalFloat(Shader.PropertyToID("_FoliageCorrection")));
        Assert.Equal(Color.red, Shader.GetGlobalColor(Shader.PropertyToID("_HeroRimColor")));
        Assert.Equal(4f, Shader.GetGlobalFloat(Shader.PropertyToID("_HeroRimPower")));
    }

    [Fact]
    public void RenderSettingsVolumeWritesTheColoursOfItsAmbientModeOnly()
    {
        // Starting from black shows which colours each mode writes.
        RenderSettings.ambientLight = Color.black;
        RenderSettings.ambientSkyColor = Color.black;
        RenderSettingsVolume volume = new RenderSettingsVolume();
        volume.m_AmbientColor.value = Color.red;
        volume.m_SkyColor.value = Color.blue;
        PostProcessLayer layer = CameraWith(volume);

        volume.m_Source.value = AmbientMode.Flat;
        // Flat writes the single ambient colour and leaves the sky colour black.
        layer.RenderFrame();
        Assert.Equal(AmbientMode.Flat, RenderSettings.ambientMode);
        Assert.Equal(Color.red, RenderSettings.ambientLight);
        Assert.Equal(Color.black, RenderSettings.ambientSkyColor);

        // ambientLight goes back to black so that a write by Trilight would show.
        RenderSettings.ambientLight = Color.black;
        volume.m_Source.value = AmbientMode.Trilight;
        layer.RenderFrame();
        Assert.Equal(Color.black, RenderSettings.ambientLight);
        Assert.Equal(Color.blue, RenderSettings.ambientSkyColor);

        RenderSettings.ambientSkyColor = Color.black;
        // Custom is expected to write neither colour.
        volume.m_Source.value = AmbientMode.Custom;
        layer.RenderFrame();
        Assert.Equal(Color.black, RenderSettings.ambientLight);
        Assert.Equal(Color.black, RenderSettings.ambientSkyColor);
    }

    [Fact]
    public void RenderSettingsVolumeKeywordsFollowTheirConditions()
    {
        RenderSettingsVolume volume = new RenderSettingsVolume();
        PostProcessLayer layer = CameraWith(volume);
        volume.m_RimCorrection.value = 0.5f;
        volume.m_FoliageCorrection.value = 0.5f;
        layer.RenderFrame();
        Assert.True(Shader.IsKeywordEnabled("_FOLIAGE_CORRECTION"));

        // Foliage correction needs rim correction.
        volume.m_RimCorrection.value = 0f;
        layer.RenderFrame();
        // Both keywords go off, yet the foliage value is still published as a global.
        Assert.False(Shader.IsKeywordEnabled("_RIM_CORRECTION"));
        Assert.False(Shader.IsKeywordEnabled("_FOLIAGE_CORRECTION"));
        Assert.Equal(0.5f, Shader.GetGlobalFloat(Shader.PropertyToID("_FoliageCorrection")));

        // The hero rim is on for a black colour once its normals are above 0.
        volume.m_HeroRimColor.value = Color.black;
        // With normals at 0, the black rim stays off.
        volume.m_HeroRimNormals.value = 0f;
        layer.RenderFrame();
        Assert.False(Shader.IsKeywordEnabled("_HERORIM"));
        volume.m_HeroRimNormals.value = 0.5f;
        layer.RenderFrame();
        Assert.True(Shader.IsKeywordEnabled("_HERORIM"));
        Assert.Equal(0.5f, Shader.GetGlobalFloat(Shader.PropertyToID("_HeroRimNormals")));
    }

    [Fact]
    public void BloomVolumeIsRegisteredAndNeverRenders()
    {
        BloomVolume bloom = new BloomVolume();
        PostProcessLayer layer = CameraWith(bloom);

        PostProcessRenderContext frame = layer.RenderFrame();

        Assert.Empty(frame.command.commands);
        // The volume reports itself as not enabled, and the frame records nothing.
        Assert.False(bloom.IsEnabledAndSupported(frame, true));
        // The PostProcess attribute on BloomVolume names BloomVolumeRenderer as its renderer, read
        // here by reflection.
        Assert.Equal(typeof(BloomVolumeRenderer), typeof(BloomVolume).GetCustomAttribute<PostProcessAttribute>().renderer);
    }
}
