// Stand-in for the Google Analytics plugin (GoogleAnalyticsV3): nothing is sent; each screen or event
// is printed as one line and kept in lines.
using System;
using System.Collections.Generic;

public class GoogleAnalyticsV3
{
    public static GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();
    public readonly List<string> lines = new List<string>();

    public void LogScreen(string title) => log("screen " + title);
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        log($"event {eventCategory} / {eventAction} / {eventLabel} / {value}");

    void log(string line)
    {
        lines.Add(line);
        Console.WriteLine("[analytics] " + line);
    }
}
