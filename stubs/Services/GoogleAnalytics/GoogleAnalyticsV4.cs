// Stands in for the Google Analytics plug-in (GoogleAnalyticsV4): every event and screen is written to the log.
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("Analytics screen: " + title);
    }
}
