/*
 * Contract for logging a named analytics event; its parameter dictionary may be null.
 */
#pragma warning disable CS1591

using System.Collections.Generic;

namespace Services
{
	public interface IAnalyticsService
	{
		void LogEvent (string eventName, Dictionary<string, string>? parameters);
	}
}
