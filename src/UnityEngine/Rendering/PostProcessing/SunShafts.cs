/*
 * Declares volume parameter wrappers for the SunShafts resolution and blend-mode enums, so those
 * enums can be set through post-processing volumes.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine.Rendering.PostProcessing
{
	[Serializable]
	public sealed class SunShaftsResolutionParameter : ParameterOverride<UnityStandardAssets.ImageEffects.SunShafts.SunShaftsResolution> {}

	[Serializable]
	public sealed class ShaftsScreenBlendModeParameter : ParameterOverride<UnityStandardAssets.ImageEffects.SunShafts.ShaftsScreenBlendMode> {}
}
