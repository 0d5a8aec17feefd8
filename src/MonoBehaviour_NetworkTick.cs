/*
 * Calls SetDirty at ticksPerSecond; time only accumulates while the behaviour is clean.
 */
using UnityEngine;

public class MonoBehaviour_NetworkTick : MonoBehaviour_Network
{
    [Header("Network settings")]
    [Range(0, 50)] 
    public int ticksPerSecond = 10; //how many ticks per second

    private float tickTimer;

    public virtual void UpdateNetworkTick()
    {
        if (ticksPerSecond <= 0)
            return;

        if (IsDirty)
            return;

        tickTimer += Time.deltaTime;
        if (tickTimer >= 1f / ticksPerSecond)
        {
            // Subtracting the interval keeps the leftover time; at 10 ticks per second the
            // interval is 0.1 s.
            tickTimer -= 1f / ticksPerSecond;
            Tick();
        }
    }

    public virtual void Tick()
    {
        SetDirty();
    }
}
