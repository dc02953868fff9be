/// <summary>
/// Shadow cascade counts for QualitySettingsShadowsVolume; each member's value is the number of cascades it
/// stands for, as QualitySettings.shadowCascades takes it.
/// </summary>
public enum ShadowCascades
{
    TWO_CASCADES_SHADOWS = 2,
    FOUR_CASCADES_SHADOWS = 4
}
