/*
 * Exercises the lens flare code: the flare lists that LensFlaresTarget keeps per camera,
 * LensFlareObject's visibility check, fading and mesh building, and the commands LensFlaresVolume
 * records. Test assets hold two images, a quad of four vertices and six indices and a triangle of
 * three vertices and three indices, picked by element image indexes 0 and 1. Visibility rests on
 * Camera.WorldToViewportPoint and on Physics.Raycast against boxes from SceneTest.Box, and fading
 * rests on Time.deltaTime, which Dispose sets back to 0.
 */
using System;
using System.IO;
using SolvaVo.LensFlares;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class LensFlareTests : SceneTest
{
    private static readonly Texture2D Texture = new Texture2D(8, 8);

    /// <summary>An asset of two image types, a quad and a triangle, with the given elements.</summary>
    private static LensFlareAsset Asset(params LensFlareAsset.FlareElements[] elements) => new LensFlareAsset
    {
        m_FlareTexture = Texture,
        m_vertices = new[] { new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f) },
        m_uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) },
        m_verticesCount = new[] { 4, 3 },
        m_triangles = new ushort[] { 0, 1, 2, 2, 3, 0, 0, 1, 2 },
        m_trianglesCount = new[] { 6, 3 },
        m_Elements = elements,
    };

    private static LensFlareAsset.FlareElements Element(int imageIndex) => new LensFlareAsset.FlareElements { m_ImageIndex = imageIndex, m_Size = 1f, m_Color = Color.white };

    /// <summary>
    /// AddComponent calls OnEnable before m_Flare is set, so the flare is already enabled when its
    /// asset is assigned.
    /// </summary>
    private LensFlareObject Flare(Vector3 position, LensFlareAsset asset = null)
    {
        GameObject flareObject = new GameObject("Flare");
        flareObject.transform.position = position;
        LensFlareObject flare = Add<LensFlareObject>(flareObject);
        flare.m_Flare = asset ?? Asset(Element(0));
        flare.m_Brightness = 1f;
        return flare;
    }

    private LensFlaresTarget FlaresCamera() => Add<LensFlaresTarget>(CameraWith().gameObject);

    [Fact]
    public void EveryEnabledFlareStandsOnceInEveryEnabledCamera()
    {
        // Targets made before and after the flares both list them, in creation order, so a new
        // target gathers existing flares and a new flare joins existing targets.
        LensFlaresTarget before = FlaresCamera();
        LensFlareObject first = Flare(new Vector3(0f, 0f, 10f));
        LensFlareObject second = Flare(new Vector3(0f, 0f, 20f));
        LensFlaresTarget after = FlaresCamera();

        Assert.Equal(new[] { first, second }, before.Targets());
        Assert.Equal(new[] { first, second }, after.Targets());

        first.enabled = false;
        Assert.Equal(new[] { second }, before.Targets());
        Assert.Equal(new[] { second }, after.Targets());

        // RefreshTarget re-collects a list that lost its flares, and lists a flare once when it is listed already.
        before.Targets().Clear();
        before.RefreshTarget();
        Assert.Equal(new[] { second }, before.Targets());
        before.RefreshTarget();
        Assert.Equal(new[] { second }, before.Targets());
        after.enabled = false;
        after.enabled = true;
        Assert.Equal(new[] { second }, after.Targets());

        after.enabled = false;
        Assert.Empty(after.Targets());
    }

    [Fact]
    public void IsVisibleNeedsTheViewportAndNoObstacleOnALayerThatHides()
    {
        Camera camera = CameraWith().GetComponent<Camera>();
        // With field of view 60 and aspect 1, x = 100 at z = 10 gives halfHeight 10·tan 30° ≈ 5.77
        // and viewport x ≈ 0.5 + 50/5.77 ≈ 9.2, which is outside 0 to 1; z = -10 lies behind the
        // camera.
        Assert.False(Flare(new Vector3(100f, 0f, 10f)).IsVisible(camera));
        Assert.False(Flare(new Vector3(0f, 0f, -10f)).IsVisible(camera));

        LensFlareObject flare = Flare(new Vector3(0f, 0f, 10f));
        Assert.True(flare.IsVisible(camera));

        // A unit box on layer 0 spans z 4.5 to 5.5 across the line to the flare; as a trigger, it
        // is expected not to hide the flare.
        BoxCollider trigger = Box(new Vector3(0f, 0f, 5f), 0);
        trigger.isTrigger = true;
        Assert.True(flare.IsVisible(camera));

        // A solid box on layer 8 hides the flare until bit 8 is set in m_IgnoreLayers, after which
        // that layer no longer blocks.
        Box(new Vector3(0f, 0f, 5f), 8);
        Assert.False(flare.IsVisible(camera));
        flare.m_IgnoreLayers = 1 << 8;
        Assert.True(flare.IsVisible(camera));

        Box(new Vector3(0f, 0f, 6f), 0);
        Assert.False(flare.IsVisible(camera));
        // -1 sets every bit, so no layer blocks, including the layer-0 box at z = 6.
        flare.m_IgnoreLayers = -1;
        Assert.True(flare.IsVisible(camera));
    }

    [Fact]
    public void UpdateVisibleFadesAtFadeSpeedAndAnswersFalseAtZero()
    {
        LensFlareAsset.FlareElements fading = Element(0);
        fading.m_Fade = true;
        LensFlareObject flare = Flare(Vector3.zero, Asset(fading));
        flare.m_FadeSpeed = 2f;
        // Each update moves the fade by m_FadeSpeed × deltaTime = 2 × 0.25 = 0.5, and the fading
        // element's tangent w shows the result; a third step would reach 1.5, but the fade is
        // expected to stop at 1.
        Time.deltaTime = 0.25f;

        Assert.True(flare.UpdateVisible(true));
        Assert.Equal(0.5f, flare.GetMesh().tangents[0].w);
        Assert.True(flare.UpdateVisible(true));
        Assert.True(flare.UpdateVisible(true));
        Assert.Equal(1f, flare.GetMesh().tangents[0].w);

        Assert.True(flare.UpdateVisible(false));
        Assert.Equal(0.5f, flare.GetMesh().tangents[0].w);
        // On the way down, UpdateVisible answers true while the fade stays above 0 and false once
        // it reaches 0.
        Assert.False(flare.UpdateVisible(false));
        Assert.Equal(0f, flare.GetMesh().tangents[0].w);
    }

    [Fact]
    public void GetMeshBuildsOneMeshFromTheElements()
    {
        LensFlareAsset.FlareElements lit = Element(1);
        lit.m_UseLightColor = true;
        lit.m_Color = new Color(0.5f, 1f, 1f);
        lit.m_Position = 0.5f;
        LensFlareObject flare = Flare(new Vector3(1f, 2f, 3f), Asset(Element(0), lit));
        flare.m_Color = Color.red;
        flare.m_Intensity = 0.75f;

        // Element 0 is the quad and the lit element is the triangle, so the mesh holds 4 + 3
        // vertices copied from the asset.
        Mesh mesh = flare.GetMesh();

        Assert.Equal(7, mesh.vertices.Length);
        Assert.Equal(new Vector3(1f, 0f, 0f), mesh.vertices[5]);
        Assert.Equal(new Vector2(0f, 1f), mesh.uv[6]);
        // The triangle's indices 0, 1, 2 are shifted by the quad's four vertices to 4, 5, 6.
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6 }, mesh.triangles);
        Assert.Equal(Color.white, mesh.colors[0]);
        // Element 0 stays white; the lit element's (0.5, 1, 1) times the flare's red (1, 0, 0)
        // gives (0.5, 0, 0).
        Assert.Equal(new Color(0.5f, 0f, 0f), mesh.colors[4]);
        // Tangent x holds the element's m_Position of 0.5, and w is expected to equal the flare's
        // intensity for this non-fading element.
        Assert.Equal(0.5f, mesh.tangents[4].x);
        Assert.Equal(0.75f, mesh.tangents[4].w);
        Assert.All(mesh.normals, n => Assert.Equal(new Vector3(1f, 2f, 3f), n));
    }

    [Fact]
    public void GetMeshSkipsABadImageIndexWithAnError()
    {
        // Indexes 5 and -1 fall outside the asset's two images; both are expected to be skipped,
        // leaving the mesh of elements 0 and 1.
        LensFlareObject flare = Flare(Vector3.zero, Asset(Element(0), Element(5), Element(-1), Element(1)));
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            Mesh mesh = flare.GetMesh();
            Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6 }, mesh.triangles);
            Assert.Equal(7, mesh.vertices.Length);
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("Wrong imageIndex: 5 in flare number: 1", log.ToString());
        Assert.Contains("Wrong imageIndex: -1 in flare number: 2", log.ToString());
    }

    [Fact]
    public void GetMeshRewritesOnlyTheStreamsWhoseInputsChanged()
    {
        LensFlareAsset.FlareElements zoom = Element(1);
        zoom.m_UseLightColor = true;
        zoom.m_Zoom = true;
        zoom.m_Fade = true;
        zoom.m_Rotate = true;
        zoom.m_Size = 3f;
        LensFlareAsset asset = Asset(Element(0), zoom);
        LensFlareObject flare = Flare(Vector3.zero, asset);
        Mesh mesh = flare.GetMesh();
        Vector3[] marked = new Vector3[7];
        // The zeroed array differs from the asset's vertices, so it survives only while GetMesh
        // leaves the vertex stream untouched.
        mesh.vertices = marked;

        // A colour change rewrites the colours only: the lit triangle turns blue, and the normals
        // stay at the old position (0, 0, 0).
        flare.m_Color = Color.blue;
        flare.GetMesh();
        Assert.Equal(Color.blue, mesh.colors[6]);
        Assert.Equal(marked, mesh.vertices);
        Assert.Equal(Vector3.zero, mesh.normals[6]);

        flare.transform.position = new Vector3(0f, 0f, 4f);
        flare.GetMesh();
        Assert.Equal(new Vector3(0f, 0f, 4f), mesh.normals[6]);
        Assert.Equal(marked, mesh.vertices);

        // Zoom and fade values follow brightness, intensity and visibility.
        flare.m_Brightness = 2f;
        flare.m_Intensity = 0.5f;
        flare.m_FadeSpeed = 1f;
        Time.deltaTime = 0.5f;
        flare.UpdateVisible(true);
        flare.GetMesh();
        // One update brings the fade to 1 × 0.5 = 0.5; tangent z matches each element's size, 3
        // for the zoom element and 1 for element 0.
        Assert.Equal(new Vector4(0f, -1f, 3f, 0.5f), mesh.tangents[6]);
        Assert.Equal(new Vector4(0f, 0f, 1f, 0.5f), mesh.tangents[0]);
        Assert.Equal(marked, mesh.vertices);

        // A third element changes the counts, so the mesh is rebuilt: 4 + 3 + 4 = 11 vertices,
        // with the new quad's indices shifted by 7.
        asset.m_Elements = new[] { Element(0), zoom, Element(0) };
        flare.GetMesh();
        Assert.Equal(11, mesh.vertices.Length);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 7, 8, 9, 9, 10, 7 }, mesh.triangles);
    }

    [Fact]
    public void LensFlaresVolumeCopiesTheSourceThenDrawsEachVisibleFlare()
    {
        LensFlaresVolume volume = new LensFlaresVolume();
        PostProcessLayer layer = CameraWith(volume);
        LensFlaresTarget target = Add<LensFlaresTarget>(layer.gameObject);
        LensFlareObject flare = Flare(new Vector3(0f, 0f, 10f));
        flare.m_FadeSpeed = 1f;
        Time.deltaTime = 0.5f;

        var commands = layer.RenderFrame().command.commands;

        // The source is copied to the destination with no material, then each visible flare is
        // drawn, all inside one profiling sample.
        Assert.Equal(new[] { "BeginSample", "Blit", "DrawMesh", "EndSample" }, commands.ConvertAll(c => c.kind));
        Assert.Null(commands[1].material);
        Assert.Same(flare.GetMesh(), commands[2].mesh);
        Assert.Same(Texture, commands[2].properties.GetTexture(Shader.PropertyToID("_LensTex")));

        volume.enabled.value = false;
        Assert.Empty(layer.RenderFrame().command.commands);
        Assert.False(target.enabled);
    }

    [Fact]
    public void LensFlaresVolumeDrawsNoInvisibleFlareAndSkipsACameraWithoutFlares()
    {
        LensFlaresVolume volume = new LensFlaresVolume();
        PostProcessLayer layer = CameraWith(volume);
        Add<LensFlaresTarget>(layer.gameObject);
        Time.deltaTime = 0.5f;
        // With no flares, the volume skips the camera entirely and does not even copy the frame; a
        // flare outside the view, added next, brings back the copy but no DrawMesh.
        Assert.Empty(layer.RenderFrame().command.commands);

        LensFlareObject flare = Flare(new Vector3(100f, 0f, 10f));
        flare.m_FadeSpeed = 1f;
        Assert.Equal(new[] { "BeginSample", "Blit", "EndSample" }, layer.RenderFrame().command.commands.ConvertAll(c => c.kind));
    }
}
