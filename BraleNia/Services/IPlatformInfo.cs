/*
 * Contract for safe-area insets, screen height, app and system strings, plus a Changed event
 * carrying no data.
 */
#pragma warning disable CS1591

using System;

namespace Services
{
	public interface IPlatformInfo
	{
		double SafeAreaInsetsLeft { get; }
		double SafeAreaInsetsRight { get; }
		double SafeAreaInsetsTop { get; }
		double SafeAreaInsetsBottom { get; }
		string GetAppVersion ();
		string GetSystemName ();
		string GetAppInfo ();
		double ScreenHeight { get; }
		event Action Changed;
	}
}
