// Stand-in for the FMOD Unity integration (FMODUnity): RuntimeManager, RuntimeUtils, StudioEventEmitter,
// [EventRef]. Silent; instances keep their state (see Studio.cs). Includes the project's own overloads
// (PlayOneShot with a parameter, AttachInstanceToGameObject with an offset, emitter GetParameter/TriggerQue).
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EventRefAttribute : Attribute { }

	public static class RuntimeUtils
	{
		public static VECTOR ToFMODVector(this Vector3 v) => new VECTOR { x = v.x, y = v.y, z = v.z };

		public static ATTRIBUTES_3D To3DAttributes(Vector3 pos) => new ATTRIBUTES_3D
		{
			position = pos.ToFMODVector(),
			forward = Vector3.forward.ToFMODVector(),
			up = Vector3.up.ToFMODVector()
		};

		public static ATTRIBUTES_3D To3DAttributes(Transform transform) => new ATTRIBUTES_3D
		{
			position = transform.position.ToFMODVector(),
			forward = transform.forward.ToFMODVector(),
			up = transform.up.ToFMODVector()
		};
	}

	public static class RuntimeManager
	{
		/// <summary>
		/// Any path gives an instance in this stub, unlike FMODUnity, which throws
		/// EventNotFoundException for an unknown event.
		/// </summary>
		public static EventInstance CreateInstance(string path) => EventInstance.Create(path);

		/// <summary>
		/// Wraps any path without a lookup, unlike FMODUnity, whose GetVCA throws
		/// VCANotFoundException when no VCA matches.
		/// </summary>
		public static VCA GetVCA(string path) => new VCA { path = path };

		public static void PlayOneShot(string path, Vector3 position = default)
		{
			EventInstance instance = CreateInstance(path);
			instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
			instance.start();
			instance.release();
		}

		public static void PlayOneShot(string path, string parameterName, float parameterValue, Vector3 position)
		{
			EventInstance instance = CreateInstance(path);
			instance.setParameterValue(parameterName, parameterValue);
			instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
			instance.start();
			instance.release();
		}

		public static void PlayOneShotAttached(string path, GameObject gameObject)
		{
			EventInstance instance = CreateInstance(path);
			AttachInstanceToGameObject(instance, gameObject.transform);
			instance.start();
			instance.release();
		}

		/// <summary>The instance's 3D position follows the transform (plus offset: world-space, or in the
		/// transform's own axes when rotateOffset) until the transform is destroyed.</summary>
		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Vector3 offset = default, bool rotateOffset = false)
		{
			EventInstance.State s = instance.Get();
			if (s == null) return;
			s.follow = () =>
			{
				if (transform == null) return null;
				ATTRIBUTES_3D a = RuntimeUtils.To3DAttributes(transform);
				a.position = (transform.position + (rotateOffset ? transform.rotation * offset : offset)).ToFMODVector();
				return a;
			};
		}
	}

	public class StudioEventEmitter : MonoBehaviour
	{
		[EventRef] public string Event = "";
		public bool AllowFadeout = true;

		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		EventInstance instance;

		public void Play()
		{
			if (!instance.isValid())
			{
				instance = RuntimeManager.CreateInstance(Event);
				RuntimeManager.AttachInstanceToGameObject(instance, transform);
			}
			foreach (var p in parameters) instance.setParameterValue(p.Key, p.Value);
			instance.start();
		}

		public void Stop()
		{
			if (!instance.isValid()) return;
			instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
			instance.release();
			instance.clearHandle();
		}

		public bool IsPlaying()
		{
			if (!instance.isValid()) return false;
			instance.getPlaybackState(out PLAYBACK_STATE state);
			return state != PLAYBACK_STATE.STOPPED;
		}

		public void SetParameter(string name, float value)
		{
			parameters[name] = value;
			if (instance.isValid()) instance.setParameterValue(name, value);
		}

		public float GetParameter(string name) => parameters.TryGetValue(name, out float v) ? v : 0f;

		public void TriggerQue()
		{
			if (instance.isValid()) instance.triggerCue();
		}

		void OnDestroy() => Stop();
	}
}
