using System.Linq;
using UnityEngine;

/// <summary>
/// Plays, stops and places a group of particle systems under particleParent together.
/// </summary>
public class ParticleController : MonoBehaviour
{
    public Transform particleParent;
    public ParticleSystem[] particleSystems;

    public bool IsPlaying { get { return Systems.Any(p => p.isPlaying); } }

    /// <summary>
    /// Filled from the children on first use when not set, since callers may run before Awake.
    /// </summary>
    private ParticleSystem[] Systems
    {
        get
        {
            if (particleSystems == null || particleSystems.Length == 0)
                particleSystems = (particleParent != null ? particleParent : transform).GetComponentsInChildren<ParticleSystem>(true);
            return particleSystems;
        }
    }

    public void PlayParticles()
    {
        foreach (ParticleSystem system in Systems)
            system.Play();
    }

    public void StopParticles()
    {
        foreach (ParticleSystem system in Systems)
            system.Stop();
    }

    public void SetPrewarmState(bool prewarm)
    {
        foreach (ParticleSystem system in Systems)
        {
            ParticleSystem.MainModule main = system.main;
            main.prewarm = prewarm;
        }
    }

    public void SetPosition(Vector3 position)
    {
        particleParent.position = position;
    }

    public void SetLookRotation(Vector3 direction)
    {
        particleParent.rotation = Quaternion.LookRotation(direction);
    }
}
