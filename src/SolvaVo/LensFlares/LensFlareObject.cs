/*
 * Holds one flare placed in the scene and builds a dynamic mesh from a LensFlareAsset. Each
 * element of the asset adds a copy of its image geometry to the mesh, and per-element parameters
 * are packed into spare vertex channels. On enable the object registers with every enabled
 * LensFlaresTarget through static delegates, so each camera-side target keeps a list of flares. A
 * caller is expected to fade the flare with UpdateVisible, using IsVisible's answer, and then call
 * GetMesh. GetMesh rebuilds only the vertex streams whose inputs changed since the previous call.
 */
using System;
using UnityEngine;

namespace SolvaVo.LensFlares
{
    [ExecuteInEditMode]
    public class LensFlareObject : MonoBehaviour
    {
        [Tooltip("Source flare asset to render.")]
        public LensFlareAsset m_Flare;
        [Tooltip("Color of the flare.")]
        public Color m_Color;
        [Tooltip("Intensity of the flare (fix for too bright post processing flares).")]
        public float m_Intensity = 1f;
        [Tooltip("Brightness scale of the flare.")]
        public float m_Brightness;
        [Tooltip("Fade speed of the flare.")]
        public float m_FadeSpeed;

        [Tooltip("mask for layers that cannot hide flare.")]
        public LayerMask m_IgnoreLayers;
        [Tooltip("In this lensflare directional (true) or positional (false)")]
        public bool m_Directional;

        /// <summary>
        /// Static multicast delegate with one _RefreshTarget handler per enabled flare, so one
        /// RefreshTarget call reaches every enabled flare at once.
        /// </summary>
        private static Action<LensFlaresTarget> refreshTargetAction;

        // for Mesh generation
        private Vector3[] vertices = new Vector3[0];
        private Vector2[] uvs = new Vector2[0];
        private int[] triangles = new int[0];
        private Color[] colors = new Color[0];
        /// <summary>
        /// Apart from the cached triangles, each of these arrays holds one entry per mesh vertex:
        /// lensflare_data is written to mesh.tangents and worldPos to mesh.normals, so those
        /// standard channels carry flare parameters rather than real tangents and normals.
        /// </summary>
        private Vector4[] lensflare_data = new Vector4[0];
        private Vector3[] worldPos = new Vector3[0];

        // for optimization mesh update
        private int previousFlaresCount = 0;
        /// <summary>
        /// Values from the previous UpdateGeometry call, compared against the current ones to
        /// choose between a full rebuild, a partial update or no work.
        /// </summary>
        private int previousTypeCount = 0;
        private Vector3 previousWorldPosition = new Vector3();

        private Color previousColor;
        private float previousBrightness;
        private float previousIntensity;

        private int previousVerticesCount = 0;
        private int previousTrianglesCount = 0;

        /// <summary>
        /// Prefix sums over the asset's per-image counts, giving where each image's vertices and
        /// triangle indices begin in the asset's concatenated arrays.
        /// </summary>
        private int[] verticesStart = new int[0];
        private int[] trianglesStart = new int[0];

        /// <summary>
        /// Fade factor in the range 0 to 1, moved by UpdateVisible and multiplied into element size
        /// and alpha.
        /// </summary>
        private float visibility = 0f;
        private float previousVisibility = 0f;

        private Mesh mesh = null;

        void OnEnable()
        {
            DoOnEnable();
        }

        void OnDisable()
        {
            DoOnDisable();
        }

        /// <summary>
        /// The mesh is created at runtime and is not released with the component, so it is
        /// destroyed here.
        /// </summary>
        void OnDestroy()
        {
            if (mesh != null)
            {
                DestroyImmediate(mesh);
            }
        }

        protected void DoOnEnable()
        {
            // Starting at zero makes a newly enabled flare fade in instead of appearing at full
            // strength.
            visibility = 0f;
            previousVisibility = visibility;
            LensFlaresTarget.AddTarget(this);
            // Removing the handler before adding it keeps a single subscription if OnEnable runs
            // twice without OnDisable, which can happen in edit mode.
            refreshTargetAction -= _RefreshTarget;
            refreshTargetAction += _RefreshTarget;
        }

        protected void DoOnDisable()
        {
            LensFlaresTarget.RemoveTarget(this);
            refreshTargetAction -= _RefreshTarget;
        }

        public static void RefreshTarget(LensFlaresTarget target)
        {
            if (refreshTargetAction != null)
            {
                refreshTargetAction(target);
            }
        }

        private void _RefreshTarget(LensFlaresTarget target)
        {
            target.AddExistingTarget(this);
        }

        /// <summary>
        /// True only when the flare's position falls inside the camera's viewport, in front of the
        /// camera, and, unless every layer is ignored, nothing solid lies between it and the camera.
        /// </summary>
        public bool IsVisible(Camera camera)
        {
            Vector3 pos = this.transform.position;

            Vector3 viewportPosition = camera.WorldToViewportPoint(pos);
            if (viewportPosition.x < 0f || viewportPosition.x > 1f
                || viewportPosition.y < 0f || viewportPosition.y > 1f || viewportPosition.z < 0f)
            {
                return false;
            }

            // A LayerMask of -1 has every bit set, so every layer is ignored and the occlusion
            // raycast would test nothing.
            if (m_IgnoreLayers == -1)
            {
                return true;
            }

            Vector3 v = camera.transform.position - pos;

            // Casts from the flare toward the camera but stops near-clip distance short of it,
            // ignores trigger colliders, and tests only layers not in m_IgnoreLayers; any hit
            // means the flare is hidden.
            return !Physics.Raycast(pos, v, v.magnitude - camera.nearClipPlane, ~m_IgnoreLayers, QueryTriggerInteraction.Ignore);
        }

        private void UpdateGeometry()
        {
            bool full = false;
            bool useColor = false;
            bool useData = false;
            bool useWorld = false;

            // A missing mesh forces a full rebuild, and MarkDynamic suits the frequent partial
            // updates that follow.
            if (mesh == null)
            {
                full = true;
                mesh = new Mesh();
                mesh.MarkDynamic();
            }

            // The mesh already exists at this point, so GetMesh returns it unchanged (empty if it
            // was just created).
            if (m_Flare == null)
            {
                Debug.LogError("Set Flare object");

                return;
            }

            int flaresCount = m_Flare.m_Elements.Length;
            int typesCount = m_Flare.m_trianglesCount.Length;
            Vector3 worldPosition = transform.position;

            int totalVerticesCount = 0;
            int totalTrianglesCount = 0;
            // Elements whose m_ImageIndex is out of range are logged and left out of the totals;
            // both build loops below skip them the same way, so sizes and layout stay consistent.
            for (int i = 0; i < flaresCount; i++)
            {
                int imageIndex = m_Flare.m_Elements[i].m_ImageIndex;
                if (imageIndex < 0 || imageIndex >= typesCount)
                {
                    Debug.LogError("Wrong imageIndex: " + imageIndex + " in flare number: " + i);
                    continue;
                }
                totalVerticesCount += m_Flare.m_verticesCount[imageIndex];
                totalTrianglesCount += m_Flare.m_trianglesCount[imageIndex];
            }

            // A new mesh needs every stream; a change in any count changes the layout and forces a
            // full rebuild; otherwise each stream is refreshed only if its own inputs changed.
            if (full)
            {
                useColor = true;
                useData = true;
                useWorld = true;
            }
            else if (previousFlaresCount != flaresCount
                || previousTypeCount != typesCount
                || previousVerticesCount != totalVerticesCount
                || previousTrianglesCount != totalTrianglesCount
                )
            {
                full = true;
            }
            else
            {
                if (previousWorldPosition != worldPosition)
                {
                    useWorld = true;
                }

                if (previousColor != m_Color)
                {
                    useColor = true;
                }

                if (previousBrightness != m_Brightness || previousIntensity != m_Intensity || previousVisibility != visibility)
                {
                    useData = true;
                }
            }

            // The snapshot is taken before any early return, so the next call compares against
            // this call's values even when nothing was rebuilt.
            previousFlaresCount = flaresCount;
            previousTypeCount = typesCount;
            previousVerticesCount = totalVerticesCount;
            previousTrianglesCount = totalTrianglesCount;
            previousWorldPosition = worldPosition;
            previousColor = m_Color;
            previousBrightness = m_Brightness;
            previousIntensity = m_Intensity;
            previousVisibility = visibility;

            // Nothing changed since the last call, so the mesh is left as it is.
            if (!(full || useColor || useData || useWorld))
            {
                return;
            }

            if (full)
            {
                // Example: m_verticesCount {4, 8} gives verticesStart {0, 4}, so image 1's
                // vertices begin at index 4 of m_vertices.
                if (typesCount != verticesStart.Length)
                {
                    verticesStart = new int[typesCount];
                }
                int vertexStartIndex = 0;
                for (int i = 0; i < typesCount; i++)
                {
                    verticesStart[i] = vertexStartIndex;
                    vertexStartIndex += m_Flare.m_verticesCount[i];
                }

                if (typesCount != trianglesStart.Length)
                {
                    trianglesStart = new int[typesCount];
                }
                int triangleStartIndex = 0;
                for (int i = 0; i < typesCount; i++)
                {
                    trianglesStart[i] = triangleStartIndex;
                    triangleStartIndex += m_Flare.m_trianglesCount[i];
                }

                int imageVertexStart = 0;
                int vertexOffset = 0;

                // Arrays are reallocated only when their length must change, so repeated rebuilds
                // of the same size reuse them.
                if (totalVerticesCount != vertices.Length)
                {
                    vertices = new Vector3[totalVerticesCount];
                }
                if (totalVerticesCount != uvs.Length)
                {
                    uvs = new Vector2[totalVerticesCount];
                }
                if (totalTrianglesCount != triangles.Length)
                {
                    triangles = new int[totalTrianglesCount];
                }
                if (totalVerticesCount != colors.Length)
                {
                    colors = new Color[totalVerticesCount];
                }
                if (totalVerticesCount != lensflare_data.Length)
                {
                    lensflare_data = new Vector4[totalVerticesCount];
                }
                if (totalVerticesCount != worldPos.Length)
                {
                    worldPos = new Vector3[totalVerticesCount];
                }

                int sharedVertexCounter = 0;
                int sharedTriangleCounter = 0;
                for (int f = 0; f < flaresCount; f++)
                {
                    int imageIndex = m_Flare.m_Elements[f].m_ImageIndex;
                    if (imageIndex < 0 || imageIndex >= typesCount)
                    {
                        Debug.LogError("Wrong imageIndex: " + imageIndex + " in flare number: " + f);
                        continue;
                    }
                    int verticesCount = m_Flare.m_verticesCount[imageIndex];
                    imageVertexStart = verticesStart[imageIndex];
                    int trianglesCount = m_Flare.m_trianglesCount[imageIndex];
                    int trianglesStartIndex = trianglesStart[imageIndex];

                    // Elements flagged m_UseLightColor are tinted by the component's m_Color; the
                    // others keep their own color.
                    Color color = m_Flare.m_Elements[f].m_UseLightColor ? m_Flare.m_Elements[f].m_Color * m_Color : m_Flare.m_Elements[f].m_Color;

                    // Per-element parameters: x is the element position, y is -1 when rotation is
                    // on, z is the size (scaled by brightness and visibility when zooming), and w
                    // is the alpha strength.
                    Vector4 dataV;
                    dataV.x = m_Flare.m_Elements[f].m_Position;
                    dataV.y = m_Flare.m_Elements[f].m_Rotate ? -1f : 0f;
                    if (m_Flare.m_Elements[f].m_Zoom)
                    {
                        dataV.z = m_Flare.m_Elements[f].m_Size * m_Brightness * visibility;
                    }
                    else
                    {
                        dataV.z = m_Flare.m_Elements[f].m_Size;
                    }
                    if (m_Flare.m_Elements[f].m_Fade)
                    {
                        // With fade on, alpha is brightness × intensity × visibility, for example
                        // 2 × 0.5 × 0.5 = 0.5; it is forced to 0 when brightness × visibility is
                        // not positive.
                        if (m_Brightness * visibility <= 0)
                            dataV.w = 0;
                        else
                            dataV.w = m_Brightness * m_Intensity * visibility;
                    }
                    else
                    {
                        dataV.w = m_Intensity;
                    }

                    for (int v = 0; v < verticesCount; v++)
                    {
                        vertices[sharedVertexCounter] = m_Flare.m_vertices[imageVertexStart + v];
                        uvs[sharedVertexCounter] = m_Flare.m_uv[imageVertexStart + v];
                        colors[sharedVertexCounter] = color;
                        lensflare_data[sharedVertexCounter] = dataV;
                        worldPos[sharedVertexCounter] = worldPosition;

                        sharedVertexCounter++;
                    }
                    for (int t = 0; t < trianglesCount; t++)
                    {
                        // The asset's indices are treated as relative to the image's first vertex,
                        // so they are shifted by the vertices already written: a second element
                        // using a 4-vertex quad adds 4 to each index.
                        triangles[sharedTriangleCounter] = vertexOffset + m_Flare.m_triangles[trianglesStartIndex + t];

                        sharedTriangleCounter++;
                    }
                    vertexOffset += verticesCount;
                }

                // Clearing first lets the new vertex array be shorter than the old one without the
                // old triangle indices pointing past its end.
                mesh.Clear();
                mesh.subMeshCount = 1;
                mesh.vertices = vertices;
                mesh.uv = uvs;
                mesh.tangents = lensflare_data;
                mesh.normals = worldPos;
                mesh.colors = colors;
                mesh.triangles = triangles;
            }
            else
            {
                // Same layout as the last full rebuild, so only the changed streams are rewritten
                // in place and reassigned to the mesh.
                if (useColor)
                {
                    if (totalVerticesCount != colors.Length)
                    {
                        colors = new Color[totalVerticesCount];
                    }
                }
                if (useData)
                {
                    if (totalVerticesCount != lensflare_data.Length)
                    {
                        lensflare_data = new Vector4[totalVerticesCount];
                    }
                }
                if (useWorld)
                {
                    if (totalVerticesCount != worldPos.Length)
                    {
                        worldPos = new Vector3[totalVerticesCount];
                    }
                }

                // elementVertexStart marks where the current element's vertices begin; each
                // updated stream restarts from it so all of them write the same range.
                int sharedVertexCounter = 0;
                int elementVertexStart = 0;
                for (int f = 0; f < flaresCount; f++)
                {
                    int imageIndex = m_Flare.m_Elements[f].m_ImageIndex;
                    if (imageIndex < 0 || imageIndex >= typesCount)
                    {
                        Debug.LogError("Wrong imageIndex: " + imageIndex + " in flare number: " + f);
                        continue;
                    }
                    int verticesCount = m_Flare.m_verticesCount[imageIndex];
                    if (useColor)
                    {
                        Color color = m_Flare.m_Elements[f].m_UseLightColor ? m_Flare.m_Elements[f].m_Color * m_Color : m_Flare.m_Elements[f].m_Color;
                        // Each stream rewinds to this element's first vertex.
                        sharedVertexCounter = elementVertexStart;
                        for (int v = 0; v < verticesCount; v++)
                        {
                            colors[sharedVertexCounter] = color;

                            sharedVertexCounter++;
                        }
                    }
                    if (useData)
                    {
                        Vector4 dataV;
                        dataV.x = m_Flare.m_Elements[f].m_Position;
                        dataV.y = m_Flare.m_Elements[f].m_Rotate ? -1f : 0f;
                        if (m_Flare.m_Elements[f].m_Zoom)
                        {
                            dataV.z = m_Flare.m_Elements[f].m_Size * m_Brightness * visibility;
                        }
                        else
                        {
                            dataV.z = m_Flare.m_Elements[f].m_Size;
                        }
                        if (m_Flare.m_Elements[f].m_Fade)
                        {
                            if (m_Brightness * visibility <= 0)
                                dataV.w = 0;
                            else
                                dataV.w = m_Brightness * m_Intensity * visibility;
                        }
                        else
                        {
                            dataV.w = m_Intensity;
                        }

                        sharedVertexCounter = elementVertexStart;
                        for (int v = 0; v < verticesCount; v++)
                        {
                            lensflare_data[sharedVertexCounter] = dataV;

                            sharedVertexCounter++;
                        }
                    }
                    if (useWorld)
                    {
                        sharedVertexCounter = elementVertexStart;
                        for (int v = 0; v < verticesCount; v++)
                        {
                            worldPos[sharedVertexCounter] = worldPosition;

                            sharedVertexCounter++;
                        }
                    }
                    // Advanced only for elements that passed the index check, matching the layout
                    // written by the full rebuild.
                    elementVertexStart += verticesCount;
                }
                if (useColor)
                {
                    mesh.colors = colors;
                }
                if (useData)
                {
                    mesh.tangents = lensflare_data;
                }
                if (useWorld)
                {
                    mesh.normals = worldPos;
                }
            }

            // Passing false keeps the mesh data readable on the CPU after upload.
            mesh.UploadMeshData(false);
        }

        /// <summary>
        /// Moves visibility toward 1 when visible and toward 0 when hidden, by at most m_FadeSpeed
        /// × deltaTime per call; for example speed 2 at 0.1 s per frame moves 0.2, so a full fade
        /// takes 5 frames. Returns whether any of the flare is still showing.
        /// </summary>
        public bool UpdateVisible(bool isVisible)
        {
            if (isVisible)
            {
                visibility = Mathf.MoveTowards(visibility, 1f, m_FadeSpeed * Time.deltaTime);
            }
            else
            {
                visibility = Mathf.MoveTowards(visibility, 0f, m_FadeSpeed * Time.deltaTime);
            }

            return visibility > 0;
        }

        /// <summary>
        /// Brings the mesh up to date before returning it, so callers should set visibility with
        /// UpdateVisible first.
        /// </summary>
        public Mesh GetMesh()
        {
            UpdateGeometry();
            
            return mesh;
        }
    }
}
