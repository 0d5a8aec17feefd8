// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioListener) and UnityEngine.Audio's mixer:
// silent; a source plays for its clip's length unless it loops, and the values set are held.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100, channels = 2;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public bool loop, mute, playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing, paused;
        float startedAt, pausedAt;

        float Length => clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-3f) : 0f;
        public bool isPlaying => playing && !paused && isActiveAndEnabled && (loop || Time.time - startedAt < Length);
        public float time
        {
            get { float t = ((paused ? pausedAt : Time.time) - startedAt) * pitch; return playing && clip != null ? (loop ? t % clip.length : Mathf.Min(t, clip.length)) : 0f; }
            set => startedAt = (paused ? pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 1e-3f);
        }

        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
    }
}
