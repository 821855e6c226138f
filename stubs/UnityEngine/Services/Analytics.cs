// Stand-in for Unity Analytics (UnityEngine.Analytics; the service is not available here): a custom event is printed
// as "analytics: name {key=value, ...}" and accepted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			IEnumerable<string> pairs = (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			EngineLoop.Print("analytics: " + customEventName + " {" + string.Join(", ", pairs) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
