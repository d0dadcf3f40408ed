using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// The device log: every line goes to the player log.
	/// </summary>
	public static class DeviceConsole
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}
	}
}
