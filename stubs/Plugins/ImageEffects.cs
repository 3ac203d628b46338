// Stand-in for the camera image effects: Unity's Cinematic Effects TonemappingColorGrading and the
// Post Processing Stack (profile asset with its vignette and chromatic aberration models, and the
// camera behaviour). Nothing is rendered; the settings are kept.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class TonemappingColorGrading : MonoBehaviour
	{
		[Serializable]
		public struct ColorGradingSettings
		{
			public bool enabled;
		}

		public ColorGradingSettings colorGrading;
	}
}

namespace UnityEngine.PostProcessing
{
	[Serializable]
	public class PostProcessingModel
	{
		public bool enabled;
	}

	public class PostProcessingProfile : ScriptableObject
	{
		public PostProcessingModel vignette = new PostProcessingModel();
		public PostProcessingModel chromaticAberration = new PostProcessingModel();
	}

	public class PostProcessingBehaviour : MonoBehaviour
	{
	}
}
