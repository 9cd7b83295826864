// Plain stand-in for Unity Analytics: nothing is sent.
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
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsResult.Ok;
		}
	}
}
