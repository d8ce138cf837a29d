// Stand-in for the analytics plug-in: it records and logs each event and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GAEvent
{
  readonly string category, action, label;

  public GAEvent(string category, string action, string label)
  {
    this.category = category;
    this.action = action;
    this.label = label;
  }

  public override string ToString() { return category + "/" + action + "/" + label; }
}

public class GoogleAnalyticsWeb
{
  public static readonly GoogleAnalyticsWeb instance = new GoogleAnalyticsWeb();
  readonly List<GAEvent> recorded = new List<GAEvent>();

  public void Add(GAEvent gaEvent) { recorded.Add(gaEvent); }

  public void Dispatch()
  {
    foreach (GAEvent gaEvent in recorded) Debug.Log("analytics: " + gaEvent);
    recorded.Clear();
  }
}
