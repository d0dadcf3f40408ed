// Stand-in for the Tapjoy Unity SDK's TJActionRequest: a purchase or reward request that a placement
// passes to the game, which reports it handled with Completed. The blank ads of this stand-in carry
// no such request, so nothing waits for Completed.
namespace TapjoyUnity
{
	public class TJActionRequest
	{
		public string requestID;
		public string token;

		public void Completed()
		{
		}
	}
}
