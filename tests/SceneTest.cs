using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

// Engine state is global here as in Unity, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds game objects as the host does and, after each test, disables every component and box it added.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly List<Behaviour> behaviours = new List<Behaviour>();
    private readonly List<BoxCollider> boxes = new List<BoxCollider>();

    protected T Add<T>(GameObject gameObject) where T : Behaviour, new()
    {
        T component = gameObject.AddComponent<T>();
        behaviours.Add(component);
        return component;
    }

    /// <summary>A camera at the origin looking along +z, with the layer that runs the given effects.</summary>
    protected PostProcessLayer CameraWith(params PostProcessEffectSettings[] effects)
    {
        GameObject cameraObject = new GameObject("Camera");
        Add<Camera>(cameraObject);
        PostProcessLayer layer = Add<PostProcessLayer>(cameraObject);
        layer.profile.AddRange(effects);
        return layer;
    }

    protected BoxCollider Box(Vector3 position, int layer)
    {
        GameObject boxObject = new GameObject("Box") { layer = layer };
        boxObject.transform.position = position;
        BoxCollider box = boxObject.AddComponent<BoxCollider>();
        boxes.Add(box);
        return box;
    }

    public void Dispose()
    {
        foreach (Behaviour behaviour in behaviours) behaviour.enabled = false;
        foreach (BoxCollider box in boxes) box.enabled = false;
        Time.deltaTime = 0f;
    }
}
