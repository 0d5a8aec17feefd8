// Stand-in for UltimateWater's water profiles: WaterProfile assets and the WaterProfileBlend weights.
using System.Collections.Generic;
using UnityEngine;

namespace UltimateWater
{
	public class WaterProfile : ScriptableObject { }

	public class WaterProfileBlend : MonoBehaviour
	{
		public List<WaterProfile> _Profiles = new List<WaterProfile>();
		public List<float> _Weights = new List<float>();

		/// <summary>Keeps one weight for each profile.</summary>
		public void OnValidate()
		{
			while (_Weights.Count < _Profiles.Count) _Weights.Add(0f);
			if (_Weights.Count > _Profiles.Count) _Weights.RemoveRange(_Profiles.Count, _Weights.Count - _Profiles.Count);
		}
	}

	public class WaterQualitySettings
	{
		static WaterQualitySettings instance;
		int qualityLevel;

		public static WaterQualitySettings Instance => instance ??= new WaterQualitySettings();

		public int GetQualityLevel() => qualityLevel;

		public void SetQualityLevel(int index) { qualityLevel = index; }
	}
}
