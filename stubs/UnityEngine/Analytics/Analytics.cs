// Plain stand-in for Unity Analytics: nothing is sent; each custom event is kept in Analytics.Events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
