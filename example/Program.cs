// Plays the host's part, as Unity would: builds a camera with the components the volumes drive, two flares and a
// profile holding every volume, runs a few frames through the post-processing layer and prints what they left.
using System;
using System.Linq;
using SolvaVo.LensFlares;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityStandardAssets.ImageEffects;

// One object carries the camera and every component; RenderFrame takes the context's camera from
// the Camera on the layer's own object, so the Camera has to sit on this same object.
GameObject cameraObject = new GameObject("Main Camera");
Camera camera = cameraObject.AddComponent<Camera>();
PostProcessLayer layer = cameraObject.AddComponent<PostProcessLayer>();
LensFlaresTarget flaresTarget = cameraObject.AddComponent<LensFlaresTarget>();
QualitySettingsShadowsTarget shadowsTarget = cameraObject.AddComponent<QualitySettingsShadowsTarget>();
WindTarget wind = cameraObject.AddComponent<WindTarget>();
AmplifyOcclusionEffect occlusion = cameraObject.AddComponent<AmplifyOcclusionEffect>();
HxVolumetricCamera volumetric = cameraObject.AddComponent<HxVolumetricCamera>();
volumetric.RenderOrder = HxVolumetricCamera.hxRenderOrder.ImageEffectForStackV2;
volumetric.RemoveColorBanding = true;
SunShafts sunShafts = cameraObject.AddComponent<SunShafts>();

// The target's fields are set by hand and pushed with Refresh before any volume exists, and the
// print just after reads QualitySettings back to show what Refresh left there.
shadowsTarget.m_ShadowDistance = 80f;
shadowsTarget.m_ShadowNearPlaneOffset = 2f;
shadowsTarget.m_ShadowCascades = 2;
shadowsTarget.m_ShadowCascade2Split = 0.25f;
shadowsTarget.Refresh();
Console.WriteLine($"QualitySettingsShadowsTarget: distance {QualitySettings.shadowDistance}, near offset {QualitySettings.shadowNearPlaneOffset}, cascades {QualitySettings.shadowCascades}, 2-split {QualitySettings.shadowCascade2Split}");

// One quad serves both flares: four corner vertices with matching UVs, and two triangles (0,1,2
// and 2,3,0) giving six indices. m_verticesCount and m_trianglesCount hold one entry each, 4 and
// 6, matching those array lengths. Both elements take image index 0.
LensFlareAsset asset = new LensFlareAsset
{
    m_FlareTexture = new Texture2D(64, 64) { name = "blank flare texture" },
    m_TextureLayout = LensFlareAsset.TextureLayout.m_1Texture,
    m_vertices = new[] { new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f) },
    m_uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) },
    m_verticesCount = new[] { 4 },
    m_triangles = new ushort[] { 0, 1, 2, 2, 3, 0 },
    m_trianglesCount = new[] { 6 },
    m_Elements = new[]
    {
        new LensFlareAsset.FlareElements { m_ImageIndex = 0, m_Position = 0f, m_Size = 1f, m_Color = Color.white, m_UseLightColor = true, m_Zoom = true, m_Fade = true },
        new LensFlareAsset.FlareElements { m_ImageIndex = 0, m_Position = 0.5f, m_Size = 0.3f, m_Color = new Color(0.5f, 0.5f, 1f), m_Rotate = true },
    },
};
// The Sun sits 100 units ahead along z, and the Lamp 20 ahead and 3 to the side. Only the Lamp is
// kept, so it can be disabled at the end.
AddFlare("Sun", new Vector3(0f, 2f, 100f), new Color(1f, 0.9f, 0.7f));
LensFlareObject lamp = AddFlare("Lamp", new Vector3(3f, 0f, 20f), Color.red);

// RenderFrame visits the profile in the order added here and skips any effect whose
// IsEnabledAndSupported answers false. Each effect gets its renderer from its PostProcess
// attribute on first use and keeps it for later frames.
layer.profile.Add(new QualitySettingsShadowsVolume { m_ShadowCascades = new ShadowCascadesParameter { value = ShadowCascades.FOUR_CASCADES_SHADOWS } });
layer.profile.Add(new RenderSettingsVolume
{
    m_SkyColor = new ColorParameter { value = new Color(0.4f, 0.6f, 1f) },
    m_RimCorrection = new FloatParameter { value = 0.5f },
    m_FoliageCorrection = new FloatParameter { value = 0.3f },
    m_HeroRimColor = new ColorParameter { value = new Color(1f, 0.8f, 0.2f) },
});
// The occlusion, volumetric and sun-shaft volumes are kept in locals so their enabled parameters
// can be switched after the frames.
AmbientOcclusionVolume occlusionVolume = new AmbientOcclusionVolume { Intensity = new FloatParameter { value = 0.8f } };
layer.profile.Add(occlusionVolume);
HxVolumetricVolume volumetricVolume = new HxVolumetricVolume { m_Density = new FloatParameter { value = 0.1f } };
layer.profile.Add(volumetricVolume);
SunShaftsVolume sunShaftsVolume = new SunShaftsVolume { sunShaftIntensity = new FloatParameter { value = 1.5f } };
layer.profile.Add(sunShaftsVolume);
layer.profile.Add(new WindTargetVolume
{
    m_Main = new FloatParameter { value = 1.2f },
    m_Turbulence = new FloatParameter { value = 0.4f },
    m_PulseMagnitude = new FloatParameter { value = 0.2f },
    m_PulseFrequency = new FloatParameter { value = 0.7f },
    m_WindDirection = new Vector4Parameter { value = new Vector4(1f, 0f, 0f, 0f) },
});
// Kept so its IsEnabledAndSupported can be asked about the last frame.
BloomVolume bloom = new BloomVolume();
layer.profile.Add(bloom);
layer.profile.Add(new LensFlaresVolume());

// Null until the loop runs; after it, this holds the third frame's context. Each RenderFrame makes
// a new context and command buffer, so only the last frame's commands are listed below.
PostProcessRenderContext frame = null;
for (int i = 0; i < 3; i++)
{
    // Time.deltaTime only changes when something sets it, so it is set before every frame; three
    // frames of 0.1 make 0.3 seconds in all.
    Time.deltaTime = 0.1f;
    frame = layer.RenderFrame();
}

// Read after the frames, to compare with the values Refresh published before them.
Console.WriteLine($"QualitySettings: distance {QualitySettings.shadowDistance}, near offset {QualitySettings.shadowNearPlaneOffset}, cascades {QualitySettings.shadowCascades}, 2-split {QualitySettings.shadowCascade2Split}, 4-split {QualitySettings.shadowCascade4Split}");
Console.WriteLine($"RenderSettings: {RenderSettings.ambientMode}, sky {RenderSettings.ambientSkyColor}, equator {RenderSettings.ambientEquatorColor}, ground {RenderSettings.ambientGroundColor}");
// Only the keywords that are on are listed; if none is, nothing follows the colon.
Console.WriteLine("Shader keywords: " + string.Join(", ", new[] { "_RIM_CORRECTION", "_FOLIAGE_CORRECTION", "_HERORIM" }.Where(Shader.IsKeywordEnabled)));
// Global gives 0 for a property never set, and GetGlobalColor gives an all-zero colour, since both
// fall back to the default, so a zero here may mean unset.
Console.WriteLine($"Shader globals: _RimCorrection {Global("_RimCorrection")}, _FoliageCorrection {Global("_FoliageCorrection")}, _HeroRimColor {Shader.GetGlobalColor(Shader.PropertyToID("_HeroRimColor"))}, _HeroRimPower {Global("_HeroRimPower")}");
Console.WriteLine($"AmplifyOcclusionEffect: enabled {occlusion.enabled}, intensity {occlusion.Intensity}, radius {occlusion.Radius}, blur passes {occlusion.BlurPasses}");
Console.WriteLine($"HxVolumetricCamera: enabled {volumetric.enabled}, density {volumetric.Density}, mie scattering {volumetric.MieScattering}, sample count {volumetric.SampleCount}");
Console.WriteLine($"SunShafts: enabled {sunShafts.enabled}, intensity {sunShafts.sunShaftIntensity}, screen position {sunShafts.sunScreenPosition}, blend {sunShafts.screenBlendMode}");
Console.WriteLine($"WindTarget: main {wind.m_Main}, turbulence {wind.m_Turbulence}, pulse {wind.m_PulseMagnitude} at {wind.m_PulseFrequency}, direction {wind.m_WindDirection}");
Console.WriteLine($"Wind globals: _WindMain {Global("_WindMain")}, _WindTurbulence {Global("_WindTurbulence")}, _WindPulseMagnitude {Global("_WindPulseMagnitude")}, _WindPulseFrequency {Global("_WindPulseFrequency")}, _WindDirection {Shader.GetGlobalVector(Shader.PropertyToID("_WindDirection"))}");
// frame holds the last loop frame, so it is not null here; renderList is passed as true, as
// RenderFrame passes it.
Console.WriteLine($"BloomVolume renders: {bloom.IsEnabledAndSupported(frame, true)}");
flaresTarget.RefreshTarget();
Console.WriteLine("Main Camera lists flares, after RefreshTarget: " + string.Join(", ", flaresTarget.Targets().Select(f => $"{f.gameObject.name} (visible {f.IsVisible(camera)})")));
Console.WriteLine("Last frame drew:");
// Lists each command in recording order, which follows the profile order of the effects that ran.
foreach (CommandBuffer.Command command in frame.command.commands)
{
    switch (command.kind)
    {
        case "Blit":
            // The two-argument Blit records no material and pass -1, so such blits print with no
            // shader.
            Console.WriteLine($"  Blit {command.source} -> {command.destination}" + (command.material == null ? "" : $" with {command.material.shader.name}, pass {command.pass}"));
            break;
        case "DrawMesh":
            Mesh mesh = command.mesh;
            // triangles holds three indices per triangle, so six indices print as 2 triangles. The
            // texture comes from the property copy taken when the mesh was recorded. Reading
            // colors[0] and tangents[0] expects at least one entry in each.
            Console.WriteLine($"  DrawMesh {mesh.vertices.Length} vertices, {mesh.triangles.Length / 3} triangles, texture '{command.properties.GetTexture(Shader.PropertyToID("_LensTex")).name}', colour {mesh.colors[0]}, fade data {mesh.tangents[0]}");
            break;
        default:
            Console.WriteLine($"  {command.kind} {command.sample}");
            break;
    }
}

// These three volumes' enabled parameters are switched off and one more frame runs; RenderFrame
// skips any of them whose IsEnabledAndSupported comes down to that value, and the print after
// shows what the components were left with.
occlusionVolume.enabled.value = false;
volumetricVolume.enabled.value = false;
sunShaftsVolume.enabled.value = false;
layer.RenderFrame();
Console.WriteLine($"Volumes off: AmplifyOcclusionEffect enabled {occlusion.enabled}, HxVolumetricCamera enabled {volumetric.enabled}, SunShafts enabled {sunShafts.enabled}");
volumetricVolume.enabled.value = true;
sunShaftsVolume.enabled.value = true;
// These are static calls on the volume types, not on the one instance of each in the profile. The
// two volumes are enabled again first, so for them only these overrides differ from the earlier
// frames.
HxVolumetricVolume.SetEnableOverride(false);
SunShaftsVolume.SetEnableOverride(false);
layer.RenderFrame();
Console.WriteLine($"Volumes on, global overrides off: HxVolumetricCamera enabled {volumetric.enabled}, SunShafts enabled {sunShafts.enabled}");
// Disabled with no frame rendered and no RefreshTarget call after it, so the list printed next
// comes straight from Targets as it stands.
lamp.enabled = false;
Console.WriteLine("Lamp disabled, Main Camera lists: " + string.Join(", ", flaresTarget.Targets().Select(f => f.gameObject.name)));

// Every flare shares the one asset built above; as a local function it captures asset, which is
// assigned before the first call.
LensFlareObject AddFlare(string name, Vector3 position, Color color)
{
    GameObject flareObject = new GameObject(name);
    flareObject.transform.position = position;
    LensFlareObject flare = flareObject.AddComponent<LensFlareObject>();
    flare.m_Flare = asset;
    flare.m_Color = color;
    flare.m_Brightness = 1f;
    flare.m_FadeSpeed = 4f;
    return flare;
}

// PropertyToID hands back the same id for a name already seen, so this reads what any setter
// stored under that name.
float Global(string name) => Shader.GetGlobalFloat(Shader.PropertyToID(name));
