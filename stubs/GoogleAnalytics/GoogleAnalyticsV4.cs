// Stand-in for the Google Analytics plug-in (not the real plug-in): prints what is logged.
using UnityEngine;

public class EventHitBuilder
{
    internal string category, action, label;
    public EventHitBuilder SetEventCategory(string value) { category = value; return this; }
    public EventHitBuilder SetEventAction(string value) { action = value; return this; }
    public EventHitBuilder SetEventLabel(string value) { label = value; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>
    /// Sends nothing to Google Analytics, unlike the plug-in, which reports each hit.
    /// </summary>
    public void LogScreen(string title) { Engine.output.WriteLine("Analytics screen: " + title); }

    public void LogEvent(EventHitBuilder builder)
    {
        Engine.output.WriteLine("Analytics event: " + builder.category + "/" + builder.action + "/" + builder.label);
    }
}
