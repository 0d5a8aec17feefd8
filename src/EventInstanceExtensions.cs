using FMOD.Studio;

public static class EventInstanceExtensions
{
    /// <summary>
    /// Stops and releases the instance, then clears the caller's handle so it is no longer valid.
    /// </summary>
    public static void stopReleaseClear(ref this EventInstance instance, STOP_MODE stopMode)
    {
        instance.stop(stopMode);
        instance.release();
        instance.clearHandle();
    }
}
