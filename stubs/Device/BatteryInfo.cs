// Stand-in for the battery plugin: the battery level as text ("0" to "100", or "CHARGING" or
// "FAILURE") and the callback the plugin calls when it changes. This machine reports a full battery
// that never changes, so onReceive is kept but never called.
using System;

public static class BatteryInfo
{
	const string level = "100";

	public static Action<string> onReceive;

	// The level the plugin last reported.
	public static string latestLevel
	{
		get { return level; }
	}

	// Reads the level now.
	public static string GetLatestLevel()
	{
		return level;
	}
}
