using UnityEngine;

/// <summary>
/// The camera's wind, set by WindTargetVolume. Runs OnEnable in the editor too, so enabling this component
/// publishes its wind while editing.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class WindTarget : MonoBehaviour
{
    public float m_Main;
    public float m_Turbulence;
    public float m_PulseMagnitude;
    public float m_PulseFrequency;
    public Vector4 m_WindDirection;

    private static readonly int _WindMain = Shader.PropertyToID("_WindMain");
    private static readonly int _WindTurbulence = Shader.PropertyToID("_WindTurbulence");
    private static readonly int _WindPulseMagnitude = Shader.PropertyToID("_WindPulseMagnitude");
    private static readonly int _WindPulseFrequency = Shader.PropertyToID("_WindPulseFrequency");
    private static readonly int _WindDirection = Shader.PropertyToID("_WindDirection");

    private void OnEnable()
    {
        RefreshWind();
    }

    /// <summary>
    /// Publishes the wind as global shader properties, so every shader reads one consistent wind; the last
    /// instance to refresh wins.
    /// </summary>
    public void RefreshWind()
    {
        Shader.SetGlobalFloat(_WindMain, m_Main);
        Shader.SetGlobalFloat(_WindTurbulence, m_Turbulence);
        Shader.SetGlobalFloat(_WindPulseMagnitude, m_PulseMagnitude);
        Shader.SetGlobalFloat(_WindPulseFrequency, m_PulseFrequency);
        Shader.SetGlobalVector(_WindDirection, m_WindDirection);
    }
}
