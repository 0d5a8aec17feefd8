/*
 * Chooses how the wave spectrum renders: full FFT, Gerstner with FFT normals, or Gerstner.
 */
namespace UltimateWater
{
	public enum WaveSpectrumRenderMode : int
	{
		FullFFT = 0,
		GerstnerAndFFTNormals = 1,
		Gerstner = 2
	}
}
