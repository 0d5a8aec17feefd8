// Stand-in for UnityEngine.Audio: the namespace the game imports; sound itself goes through FMOD.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
