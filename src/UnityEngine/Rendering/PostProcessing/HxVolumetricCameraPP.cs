/*
 * Wraps three enum types nested in HxVolumetricCamera in concrete ParameterOverride classes.
 * Post-processing profiles can then hold overridable values of those enums, which needs
 * non-generic serializable types.
 */
using System;

namespace UnityEngine.Rendering.PostProcessing
{
#region HxAmbientMode
    [Serializable]
    public sealed class HxVolumetricCamera_HxAmbientModeParameter : ParameterOverride<HxVolumetricCamera.HxAmbientMode> { }
#endregion

#region HxTintMode
    [Serializable]
    public sealed class HxVolumetricCamera_HxTintModeParameter : ParameterOverride<HxVolumetricCamera.HxTintMode> { }
#endregion

#region Resolution
    [Serializable]
    public sealed class HxVolumetricCamera_ResolutionParameter : ParameterOverride<HxVolumetricCamera.Resolution> { }
#endregion

}
