namespace UltimateWater
{
	/// <summary>
	/// The values are explicit and run 0 to 3. A default field is AllowAll.
	/// </summary>
	public enum WaterWavesMode : int
	{
		/// <summary>
		/// Allow for both Gerstner and FFT waves
		/// </summary>
		AllowAll = 0,
		/// <summary>
		/// Allow for FFT waves only (no gerstner)
		/// </summary>
		AllowNormalFFT = 1,
		/// <summary>
		/// Allow for Gerstner waves only (no FFT)
		/// </summary>
		AllowGerstner = 2,
		/// <summary>
		/// Sets the waves herarchy to completely flat
		/// </summary>
		DisallowAll = 3
	}
}
