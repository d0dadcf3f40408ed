// Stand-in for the Fyber Unity SDK's start-up: Fyber.With(appId), the builder calls and Start.
// Starting succeeds. Fyber only mediates the ads that the Tapjoy stand-in serves, so nothing here
// keeps the app id, token or user id.
namespace FyberPlugin
{
	public class Fyber
	{
		public static Fyber With(string appId)
		{
			return new Fyber();
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public Fyber WithUserId(string userId)
		{
			return this;
		}

		public void Start()
		{
		}
	}
}
