// Stand-in for EZ Camera Shake: CameraShaker keeps the running shakes, each fading in then out over game time.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	public class CameraShaker : MonoBehaviour
	{
		public static CameraShaker Instance;

		readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();

		void Awake()
		{
			Instance = this;
		}

		public CameraShakeInstance Shake(CameraShakeInstance shake)
		{
			shakes.Add(shake);
			return shake;
		}

		/// <summary>
		/// Only advances timers and drops finished shakes. Unlike EZ Camera Shake, it never offsets
		/// the camera transform's position or rotation.
		/// </summary>
		void Update()
		{
			foreach (CameraShakeInstance s in shakes) s.Advance(Time.deltaTime);
			shakes.RemoveAll(s => s.CurrentState == CameraShakeState.Inactive);
		}
	}

	public class CameraShakeInstance
	{
		public float Magnitude, Roughness;
		public Vector3 PositionInfluence, RotationInfluence;
		readonly float fadeInDuration, fadeOutDuration;
		float time;

		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			Magnitude = magnitude;
			Roughness = roughness;
			fadeInDuration = fadeInTime;
			fadeOutDuration = fadeOutTime;
		}

		public CameraShakeState CurrentState =>
			time < fadeInDuration ? CameraShakeState.FadingIn
			: time < fadeInDuration + fadeOutDuration ? CameraShakeState.FadingOut
			: CameraShakeState.Inactive;

		internal void Advance(float deltaTime) { time += deltaTime; }
	}
}
