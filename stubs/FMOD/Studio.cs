// Stand-in for the FMOD Studio API (FMOD.Studio): silent event instances that keep their parameters,
// 3D attributes and playback state, and VCAs that keep their volume. Handles index a state table.
using System.Collections.Generic;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE { PLAYING = 0, STOPPED = 2 }

	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

	public struct EventInstance
	{
		internal class State
		{
			public string path;
			public PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
			public ATTRIBUTES_3D attributes;
			public int cuesTriggered;
			public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
			/// <summary>Where the instance is attached (FMODUnity.RuntimeManager); overrides the stored attributes.</summary>
			public System.Func<ATTRIBUTES_3D?> follow;
		}

		static readonly Dictionary<int, State> states = new Dictionary<int, State>();
		static int nextHandle = 1;

		public int handle;

		internal static EventInstance Create(string path)
		{
			states[nextHandle] = new State { path = path };
			return new EventInstance { handle = nextHandle++ };
		}

		internal State Get() => states.TryGetValue(handle, out State s) ? s : null;

		RESULT Do(System.Action<State> action)
		{
			State s = Get();
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			action(s);
			return RESULT.OK;
		}

		public bool isValid() => Get() != null;

		public RESULT start() => Do(s => s.playback = PLAYBACK_STATE.PLAYING);

		public RESULT stop(STOP_MODE mode) => Do(s => s.playback = PLAYBACK_STATE.STOPPED);

		/// <summary>The stand-in's events have no length, so a released instance is gone at once.</summary>
		public RESULT release()
		{
			int h = handle;
			return Do(s => states.Remove(h));
		}

		public void clearHandle() { handle = 0; }

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			State s = Get();
			state = s?.playback ?? PLAYBACK_STATE.STOPPED;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(s => s.attributes = attributes);

		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
		{
			State s = Get();
			attributes = default;
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			if (s.follow != null)
			{
				ATTRIBUTES_3D? at = s.follow();
				if (at.HasValue) s.attributes = at.Value;
				else s.follow = null; // what it followed is gone; it stays where it was
			}
			attributes = s.attributes;
			return RESULT.OK;
		}

		public RESULT triggerCue() => Do(s => s.cuesTriggered++);

		public RESULT setParameterValue(string name, float value) => Do(s => s.parameters[name] = value);
	}

	public struct VCA
	{
		static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

		public string path;

		public RESULT setVolume(float volume)
		{
			volumes[path] = volume;
			return RESULT.OK;
		}
	}
}
