// Stand-in for the Fyber Unity SDK's FyberLogger, which switches the SDK's own log output on or
// off. This stand-in writes no log of its own, so there is nothing to switch.
namespace FyberPlugin
{
	public static class FyberLogger
	{
		public static void EnableLogging(bool enable)
		{
		}
	}
}
