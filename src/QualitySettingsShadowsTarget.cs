/*
 * Pushes this component's serialized shadow values into Unity's global QualitySettings each time
 * the component is enabled, in edit mode as well as play mode. Each setting is assigned only when
 * its current value differs.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class QualitySettingsShadowsTarget : MonoBehaviour
{
    public float m_ShadowDistance;
    public float m_ShadowNearPlaneOffset;
    public int m_ShadowCascades;
    public float m_ShadowCascade2Split;
    public Vector3 m_ShadowCascade4Split;

    private void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Nothing is restored here, so the applied shadow settings stay in effect after the component
    /// is disabled.
    /// </summary>
    private void OnDisable()
    {
    }

    /// <summary>
    /// Only OnEnable calls this here, so field changes made while enabled take effect only when
    /// this is called again.
    /// </summary>
    public void Refresh()
    {
        if (QualitySettings.shadowDistance != m_ShadowDistance)
        {
            QualitySettings.shadowDistance = m_ShadowDistance;
        }
        if (QualitySettings.shadowNearPlaneOffset != m_ShadowNearPlaneOffset)
        {
            QualitySettings.shadowNearPlaneOffset = m_ShadowNearPlaneOffset;
        }
        if (QualitySettings.shadowCascades != m_ShadowCascades)
        {
            QualitySettings.shadowCascades = m_ShadowCascades;
        }
        // Only the split that matches the cascade count (2 or 4) is written. Other counts leave
        // both splits untouched.
        if (m_ShadowCascades == (int)ShadowCascades.TWO_CASCADES_SHADOWS && QualitySettings.shadowCascade2Split != m_ShadowCascade2Split)
        {
            QualitySettings.shadowCascade2Split = m_ShadowCascade2Split;
        }
        if (m_ShadowCascades == (int)ShadowCascades.FOUR_CASCADES_SHADOWS)
        {
            Vector3 shadowCascade4Split = QualitySettings.shadowCascade4Split;
            // Compares components exactly, since Unity's Vector3 == would treat differences below
            // about 1e-5 as equal.
            if (shadowCascade4Split.x != m_ShadowCascade4Split.x || shadowCascade4Split.y != m_ShadowCascade4Split.y || shadowCascade4Split.z != m_ShadowCascade4Split.z)
            {
                QualitySettings.shadowCascade4Split = m_ShadowCascade4Split;
            }
        }
    }
}
