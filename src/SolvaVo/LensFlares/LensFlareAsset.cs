using System;
using UnityEngine;

namespace SolvaVo.LensFlares {
    /// <summary>
    /// Lets the editor's Create menu make instances, so each flare is a project asset that only
    /// holds data; nothing in this class draws it.
    /// </summary>
    [CreateAssetMenu(menuName = "Lens Flare Object")]
    public class LensFlareAsset : ScriptableObject {
        /// <summary>
        /// Choices for how m_FlareTexture is divided into separate images; only the names are
        /// declared here, with no sizes or counts stored.
        /// </summary>
        public enum TextureLayout {
            m_1Large4Small, m_1Large2Medium8Small, m_1Texture, m_2x2Grid, m_3x3Grid, m_4x4Grid
        }

        /// <summary>
        /// Marked Serializable so Unity saves each element inside the asset and shows it in the
        /// Inspector as an array item.
        /// </summary>
        [Serializable]
        public class FlareElements {
            [Tooltip("The image index from flare texture.")]
            public int m_ImageIndex;

            [Tooltip("The position of the element (0 = light, 1 = screen center)")]
            public float m_Position;

            [Tooltip("The size of the element")]
            public float m_Size;

            [Tooltip ("Element color tint.")]
            public Color m_Color;

            [Tooltip("Pick up the color from light source?")]
            public bool m_UseLightColor;

            [Tooltip("Rotate the flare in respect to light angle")]
            public bool m_Rotate;

            [Tooltip("Make the flare size dependent on visibility?")]
            public bool m_Zoom;

            [Tooltip("Make the flare fade dependent on visibility?")]
            public bool m_Fade;
        }

        [Tooltip("The texture used for the flare elements")]
        public Texture2D                                    m_FlareTexture;

        [Tooltip("Flare element layout in the texture.")]
        public TextureLayout                                m_TextureLayout;

        /// <summary>
        /// This tooltip applies to m_vertices alone; an attribute does not carry over to the mesh
        /// arrays that follow.
        /// </summary>
        [Tooltip("Meshes used for the flare elements.")]
        public Vector3[]                                    m_vertices;
        public Vector2[]                                    m_uv;
        public int[]                                        m_verticesCount;
        /// <summary>
        /// Stored as ushort, so no index here can point past vertex 65535.
        /// </summary>
        public ushort[]                                     m_triangles;
        public int[]                                        m_trianglesCount;

        [Tooltip("The individual flare elements.")]
        public FlareElements[]                              m_Elements;

        /// <summary>
        /// Public and serialized like the other fields, so it is saved with the asset and editable
        /// in the Inspector even though it has no tooltip.
        /// </summary>
        public bool m_UseFogs;
    }
}
