/*
 * Wind wave render modes share names and values 0 to 2 with WaveSpectrumRenderMode, plus Disabled
 * 3.
 */
namespace UltimateWater
{
	public enum WindWavesRenderMode : int
	{
		FullFFT = 0,
		GerstnerAndFFTNormals = 1,
		Gerstner = 2,
		Disabled = 3
	}
}
