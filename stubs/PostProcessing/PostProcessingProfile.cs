// Stand-in for Unity's older Post Processing Stack (UnityEngine.PostProcessing): a profile of effect
// models, each holding its enabled flag and settings.

namespace UnityEngine.PostProcessing
{
	/// <summary>
	/// Settings here carry only intensity, defaulting to 0; the library's vignette settings also
	/// hold fields such as color and smoothness.
	/// </summary>
	public class PostProcessingProfile : ScriptableObject
	{
		public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
		public AntialiasingModel antialiasing = new AntialiasingModel();
		public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
		public VignetteModel vignette = new VignetteModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
	}

	public abstract class PostProcessingModel
	{
		public bool enabled;
	}

	public class AmbientOcclusionModel : PostProcessingModel { }

	public class AntialiasingModel : PostProcessingModel { }

	public class ChromaticAberrationModel : PostProcessingModel
	{
		public struct Settings { public float intensity; }

		public Settings settings;
	}

	public class VignetteModel : PostProcessingModel
	{
		public struct Settings { public float intensity; }

		public Settings settings;
	}

	public class ColorGradingModel : PostProcessingModel
	{
		public struct BasicSettings { public float saturation; }

		public struct Settings { public BasicSettings basic; }

		public Settings settings = new Settings { basic = new BasicSettings { saturation = 1f } };
	}
}
