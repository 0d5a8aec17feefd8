using UnityEngine;

/// <summary>
/// Reports game events; there is no analytics service, so they go to the log.
/// </summary>
public static class AnalyticsHelper
{
    public static void CustomEvent(AnalyticsEvent analyticsEvent)
    {
        Debug.Log("Analytics: " + analyticsEvent);
    }
}
